using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	/// <summary>
	/// Handles the Configuration Builtin SendCommand.
	/// </summary>
	public class SendCommandBuiltin : IBuiltinSupport
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SendCommandBuiltin"/> class.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		public SendCommandBuiltin(IActionHandler actionHandler, IDataSource dataSource)
		{
			_actionHandler = actionHandler;
			_dataSource = dataSource;
		}

		/// <summary>
		/// Executes this Builtin Method.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <param name="argumentList">The argument list.</param>
		/// <returns>A ConfigurationBuiltinArgumentReturnValues.</returns>
		/// <exception cref="StatusException">If the Device is NOT Online.</exception>
		public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context, IConfigurationBuiltinArgumentList argumentList)
		{
			// An offline data source throws StatusException instead of returning an error code.
			if (!(_dataSource is IOnlineDataSource device))
				throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigDeviceOffline));

			argumentList.GetArgument(0, out IConfigurationBuiltinArgument commandNumberArgument);
			// Convert.ToUInt32 throws on a negative command number, so nothing is sent in that
			// case.
			var commandNumber = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)commandNumberArgument).GetVariant());

			// The status is returned through an int out parameter and written to argument 1 only
			// when the send succeeds.
			var executionResult = device.SendCommandBuiltin(context, commandNumber, out int statusData);

			if (executionResult == ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR)
			{
				argumentList.GetArgument(1, out IConfigurationBuiltinArgument argument);
				((IConfigurationBuiltinVariantArgument)argument).SetVariant(statusData);
			}

			// Any failure from the device is passed back to the caller unchanged.
			return executionResult;
		}
		private Velledex.CCS.Fdi.Core.IActionHandler _actionHandler;

		private readonly IDataSource _dataSource;
	}
}
