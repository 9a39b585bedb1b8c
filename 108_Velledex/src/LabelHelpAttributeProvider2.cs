/*
 * Registers the Label and Help attributes in the two mapping tables of
 * ConfigurationAttributeProvider, the same base StandardAttributeProvider uses; no other behavior
 * is added.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Attributes;

/// <summary>
/// Handles reading of the label and help attributes.
/// </summary>
public class LabelHelpAttributeProvider2 : ConfigurationAttributeProvider
{
	#region Ctor

	public LabelHelpAttributeProvider2(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		:base(publishHandlerFactory, logger)
	{
		StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
		StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);

		// Reverse entries mirror the forward ones, so each name round-trips through its enum
		// value.
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
	}

	#endregion
}
