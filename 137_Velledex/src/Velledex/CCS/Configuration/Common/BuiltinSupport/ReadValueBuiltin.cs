/*
 * Reads a parameter from an online device and maps communication problems to a method error code.
 * Argument 0 selects how argument 1 resolves to a simple or whole parameter reference, which is
 * wrapped in a read request and sent with SendBuiltin. After each send, a response code built from
 * three zeros is set on the action handler. It is then overwritten by the first reply value whose
 * quality carries a FieldbusCommunicationStatus.
 */
using System;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
	/// <summary>
	/// Handles the Method Builtin ReadValue.
	/// </summary>
	public class ReadValueBuiltin : IBuiltinSupport
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadValueBuiltin"/> class.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		public ReadValueBuiltin(IDataSource dataSource, IActionHandler actionHandler)
		{
			_dataSource = dataSource;
			_actionHandler = actionHandler;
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
			// With an offline source the method throws a StatusException rather than returning an
			// error code.
			if (!(_dataSource is IOnlineDataSource device))
				throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ConfigDeviceOffline));

			argumentList.GetArgument(0, out IConfigurationBuiltinArgument referenceTypeArgument);
			var referenceTypeArgumentValue = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)referenceTypeArgument).GetVariant());

			argumentList.GetArgument(1, out IConfigurationBuiltinArgument referenceArgument);
			var payload = new FfSendRequestPayload(
				((IArgumentReferenceResolver)referenceArgument).GetSimpleOrWholeParameterReference(referenceTypeArgumentValue, context),
				RequestOperation.Read,
				false);

			var executionResult = device.SendBuiltin(context, payload, out SendCommRequestSourceValueResult result);
			// This status is set before the send result is checked, so it is recorded on the
			// failure path as well.
			_actionHandler.SetResponseCode(context, new FieldbusCommunicationStatus(0, 0, 0), payload);

			if (executionResult != ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR)
				return executionResult;

			var results = result.ReplyParameterSourceValues;

			foreach (var commRequestSourceValueResult in results)
			{
				// Only the first reply carrying a FieldbusCommunicationStatus is reported. Later
				// replies are not inspected once BUILTIN_COMMUNICATIONS_ERROR is returned.
				if (commRequestSourceValueResult.SourceValue.Quality.AdditionalInformation is FieldbusCommunicationStatus fieldbusCommunicationStatus)
				{
					_actionHandler.SetResponseCode(context, fieldbusCommunicationStatus, payload);
					return ConfigurationBuiltinArgumentReturnValues.BUILTIN_COMMUNICATIONS_ERROR;
				}
			}

			return executionResult;
		}

		private readonly IDataSource _dataSource;
		private readonly IActionHandler _actionHandler;
	}
}
