/*
 * Builds labels for Fieldbus parameters. GetDirectReferenceAttribute takes the last key element of
 * the reference, and GetParameterDescription looks for the parameter-set entry whose first key
 * element has the same ItemId. That entry's Description feature becomes the label when it is a
 * defined, non-empty string. Otherwise the base LabelResolver is used. Array indexes are shown
 * one-based in brackets, and a missing label is an empty string.
 */
using Velledex.CCS.Configuration.Common.AttributeResolver;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Collections.Generic;
using System.Linq;

public class ParameterLabelResolver : LabelResolver
{
	public ParameterLabelResolver(IEddService eddService, IAttributeValueErrorHandlerLocator attributeValueErrorHandlerLocator, ILogger logger)
		: base(eddService, attributeValueErrorHandlerLocator, logger)
	{
	}

	protected override AttributeResult GetIndexInBrackets(IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements)
	{
		ConfigurationStatus status = new ConfigurationStatus();
		// First throws when no element is a block characteristic array or array parameter. With
		// ItemId 0 the label is "[1]"; with ItemId 4 it is "[5]".
		ReferenceIdentifierElement firstReferenceIdentifierElement = referenceIdentifierElements.First(
			(ReferenceIdentifierElement refElement) =>
				refElement.ItemType == ItemTypeEnum.BlockCharacteristicArray ||
				refElement.ItemType == ItemTypeEnum.ArrayParameter);

		return new AttributeResult(status, "[" + (firstReferenceIdentifierElement.ItemId + 1) + "]",
								   AttributeNameEnum.Label);
	}

	protected override bool GetParameterDescription(ReferenceIdentifierElement referenceIdentifierElement,
													EddAttributesSpecifier originalAttributesSpecifier,
													out AttributeResult attributeResult)
	{
		bool retVal = false;
		attributeResult = null;

		// SingleOrDefault gives null when no entry matches and throws when more than one entry has
		// that ItemId.
		EddServiceReference eddServiceReference =
			EddService.GetParameterSet((ReferenceIdentifier)originalAttributesSpecifier.DdItemReferenceIdentifier,
									   originalAttributesSpecifier.Context).
				SingleOrDefault(
					parameterSetServiceReference =>
					parameterSetServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.First().
						ItemId == referenceIdentifierElement.ItemId);

		if (eddServiceReference != null)
		{
			IFeature desiredFeature;
			// A description that is not a string counts as empty here, so it falls back to the
			// base label.
			if (eddServiceReference.Features.TryGetValue(FeatureType.Description, out desiredFeature)
				&& !string.IsNullOrEmpty(desiredFeature.Value as string)
				&& desiredFeature.IsDefined
				)
			{
				attributeResult =
					new AttributeResult(new ConfigurationStatus(), desiredFeature.Value, AttributeNameEnum.Label);
				retVal = true;
			}
		}

		return retVal;
	}

	protected override AttributeResult GetDirectReferenceAttribute(EddAttributesSpecifier eddAttributesSpecifier)
	{
		AttributeResult attributeResult;
		var attributeAccess = (IDdAttributeAccessIdentifier)eddAttributesSpecifier.DdItemReferenceIdentifier;

		if (!GetParameterDescription(
			attributeAccess.AttributeAccessKey.KeyElements.Last(),
			eddAttributesSpecifier,
			out attributeResult)
			)
		{
			attributeResult = base.GetDirectReferenceAttribute(eddAttributesSpecifier);
		}

		return attributeResult;
	}

	protected override string GetNoLabelAvailableString(string languageName)
	{
		// An empty string is returned in place of any base text, whatever the language.
		return string.Empty;
	}
}
