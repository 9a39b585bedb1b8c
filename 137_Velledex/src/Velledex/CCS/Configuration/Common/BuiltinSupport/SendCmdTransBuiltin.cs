/*
 * Sends a numbered command transaction to an online device and packs three values from the reply
 * into a byte array returned through argument 2. Argument 0 gives the command number and argument
 * 1 the transaction number, both as unsigned integers, and together they form the request payload.
 * Reply values are matched on the ItemId at the end of their value access key, so only value
 * references take part.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	/// <summary>
	/// Handles the Configuration Builtin SendCmdTrans.
	/// </summary>
	public class SendCmdTransBuiltin : IBuiltinSupport
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SendCmdTransBuiltin"/> class.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		public SendCmdTransBuiltin(IActionHandler actionHandler, IDataSource dataSource)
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
			// With an offline source the method throws a StatusException instead of returning an
			// error code.
			if (!(_dataSource is IOnlineDataSource device))
				throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigDeviceOffline));

			argumentList.GetArgument(0, out IConfigurationBuiltinArgument commandNumberArgument);
			var commandNumber = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)commandNumberArgument).GetVariant());

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument transactionNumberArgument);
			var transactionNumber = Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)transactionNumberArgument).GetVariant());

			var payload = new HartSendRequestPayload(commandNumber, transactionNumber);

			var executionResult = device.SendBuiltin(context, payload, out SendCommRequestSourceValueResult result);

			// On a failed send, argument 2 is left untouched and the error code is returned.
			if (executionResult != ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR)
				return executionResult;

			// Slot 0 holds the response code, slot 1 the device-specific command code value and
			// slot 2 the device status. A slot with no matching reply stays 0, and a later match
			// for the same id overwrites an earlier one.
			var data = new byte[3];
			var results = result.ReplyParameterSourceValues.ToList();

			foreach (var commRequestSourceValueResult in results)
			{
				if (commRequestSourceValueResult.ReferenceIdentifier is IdedValueItemReferenceIdentifier valueReference)
				{
					var responseCodeId = valueReference.ValueAccessKey.KeyElements.Last().ItemId;

					if (responseCodeId == Fdi.Core.Constants.HartResponseCodeId)
					{
						// Convert.ToByte throws an OverflowException for data outside 0 to 255.
						data[0] = Convert.ToByte(commRequestSourceValueResult.SourceValue.Data);
					}
					else if (responseCodeId == Constants.ConfigConstants.DeviceSpecificCommandCode)
					{
						data[1] = Convert.ToByte(commRequestSourceValueResult.SourceValue.Data);
					}
					else if (responseCodeId == Fdi.Core.Constants.HartDeviceStatusId)
					{
						data[2] = Convert.ToByte(commRequestSourceValueResult.SourceValue.Data);
					}
				}
			}

			//No error.
			argumentList.GetArgument(2, out IConfigurationBuiltinArgument argument);
			((IConfigurationBuiltinVariantArgument)argument).SetVariant(data);

			return executionResult;

		}
		private IActionHandler _actionHandler;
		private readonly IDataSource _dataSource;
	}
}
