using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Reports a variable whose validity decides its visibility as valid, and refuses subscriptions on it;
/// every other node goes to the base provider.
/// </summary>
public class ValidityAttributeProvider : ConfigurationAttributeProvider
{
	public ValidityAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) 
		: base(publishHandlerFactory, logger)
	{
		StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
	}

	public override IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var configurationNodeHandle = internalReadSpecifier.Node as ConfigurationNodeHandle;

		// A node that is not a ConfigurationNodeHandle, or whose validity does not decide its
		// visibility, takes the base path.
		if ((configurationNodeHandle != null) && configurationNodeHandle.UseValidityForVisibility)
		{
			// Checks the requested names against the mapping keys before the fixed answer is
			// built.
			AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node,
				StringToEnumAttributeMapping.Keys);


			var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

			List<AttributeReadResult> attributeResults = new List<AttributeReadResult>
			{
				new AttributeReadResult
				{
					AttributeName = "Validity",
					AttributeValue = true,
					Status = new Status(null, default(StatusType), true)
				}
			};


			// Completes synchronously, so the callback runs on the calling thread before the
			// result is returned.
			result.SetAsCompleted(attributeResults, null, true);
			return result;
		}

		return base.BeginReadAttributes(internalReadSpecifier, callback, state);
	}


	public override IAsyncResult BeginSubscribe(INode receivingNode, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
	{
		var configurationNodeHandle = receivingNode as ConfigurationNodeHandle;
		// Unlike Visibility, Validity of such a variable is not forwarded anywhere, so the
		// subscription completes at once as OperationFailed.
		if ((configurationNodeHandle != null) && configurationNodeHandle.UseValidityForVisibility)
		{
			AttributeProviderHandler.CheckAttributeExists(subscribeRequest.GetNodeAttribute(), receivingNode, StringToEnumAttributeMapping.Keys);

			var result = new AsyncResult<StatusEntry>(callback, state);

			StatusEntry attributeSubscribeResult = new StatusEntry();
			attributeSubscribeResult.SetStatus(new Status(CommonStatus.OperationFailed, default(StatusType), false));

			result.SetAsCompleted(attributeSubscribeResult, null, true);
			return result;
		}

		return base.BeginSubscribe(receivingNode, subscribeRequest, callback, state);
	}
}
