/*
 * Registers eight attribute names with ConfigurationAttributeProvider, filling a string-to-enum
 * table and a matching enum-to-string table so each name can be translated to its enum value and
 * back. Label and Help are also registered by LabelHelpAttributeProvider2.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Handles reading of standard attributes...
/// </summary>
public class StandardAttributeProvider : ConfigurationAttributeProvider 
{
	#region Ctor

	public StandardAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		:base(publishHandlerFactory, logger)
	{
		StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
		StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
		StringToEnumAttributeMapping.Add("BitEnumeratedItem", AttributeNameEnum.BitEnumeratedItem);
		StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
		StringToEnumAttributeMapping.Add("VariableType", AttributeNameEnum.VariableType);
		StringToEnumAttributeMapping.Add("Class", AttributeNameEnum.Class);
		StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);
		// The external name Size maps to the enum member VariableSize, the only entry here whose
		// string differs from its enum name.
		StringToEnumAttributeMapping.Add("Size", AttributeNameEnum.VariableSize);

		EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.BitEnumeratedItem, "BitEnumeratedItem");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.VariableType, "VariableType");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Class, "Class");
		EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
		// Must give back Size rather than VariableSize, so a name produced from the enum matches
		// the name registered above.
		EnumToStringAttributeMapping.Add(AttributeNameEnum.VariableSize, "Size");
	}

	#endregion

}
