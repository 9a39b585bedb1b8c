/*
 * Implements the IDtmUiFunction contract without supporting any of it: every property getter and
 * setter and each of the three methods throws NotSupportedException. The class keeps no state, so
 * callers get the same exception whatever they pass and in whatever order they call.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Models
{
	using System;

	using Fdi.Dtm.Ui;
	using Fdi.DeviceAccess;
	using Fdi.Frame;
	using System.Globalization;

	/// <summary>
	/// Model class to implement IDtmUiFunction service
	/// (See FDI Parts3:Communication § 6.8.7 and § 6.8.8 for more information regarding IDtmUiFunction service)
	/// </summary>
	public class DtmUiFunctionModel : IDtmUiFunction
	{
		/// <inheritdoc/>
		public IApplicationSpecificActions CustomActions => throw new NotSupportedException();

		/// <inheritdoc/>
		public IStandardActions StandardActions => throw new NotSupportedException();

		/// <inheritdoc/>
		public string SystemGuiLabel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		/// <inheritdoc/>
		public Fdi.Frame.TraceEventTypes TraceLevel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		/// <inheritdoc/>
		public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// The exception is thrown synchronously, so no IAsyncResult is returned and the
			// AsyncCallback and progress delegate are never invoked.
			throw new NotSupportedException();
		}

		/// <inheritdoc/>
		public void EndClose(IAsyncResult asyncResult)
		{
			// Throws for any asyncResult, including null.
			throw new NotSupportedException();
		}

		/// <inheritdoc/>
		public void Init(IDeviceAccess deviceAccess, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Context context, RegionInfo currentCountry, CultureInfo currentCulture)
		{
			// Throws before using any argument, so the device access, frame and close-request
			// callback are never stored.
			throw new NotSupportedException();
		}
	}
}
