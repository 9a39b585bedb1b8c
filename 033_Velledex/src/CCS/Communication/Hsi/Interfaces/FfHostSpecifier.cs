using System;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// FfHostSpecifier
	/// Wrap an FF request to be passed downward in an <see cref="HsiRequest"/>.
	/// </summary>
	public class FfHostSpecifier : FfHostSpecifierBase
	{
		#region Properties

		/// <summary>
		/// The Response Bytes
		/// </summary>
		public byte[] ResponseBytes { get; set; }

		/// <summary>
		/// The Ff Request
		/// </summary>
		public RequestBase FfRequest { get; set; }

		/// <summary>
		/// The Device Communciation SettingsResult information
		/// </summary>
		public CommSettingsResult DeviceCommSettings { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// Primary constructor
		/// </summary>
		public FfHostSpecifier(RequestBase ffRequest, CommSettingsResult deviceCommSettings, string hostPath)
			: base(ffRequest.TimeoutMs, hostPath)
		{
			// This check runs after the base constructor, which already reads ffRequest.TimeoutMs,
			// so a null ffRequest fails there with NullReferenceException instead of
			// ArgumentNullException.
			if (ffRequest == null)
			{
				throw new ArgumentNullException("ffRequest");
			}
			if (deviceCommSettings == null)
			{
				throw new ArgumentNullException("deviceCommSettings");
			}

			// ResponseBytes is not set here and stays null until assigned.
			FfRequest = ffRequest;
			DeviceCommSettings = deviceCommSettings;
		}

		#endregion
	}
}
