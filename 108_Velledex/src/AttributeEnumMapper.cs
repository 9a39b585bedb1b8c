/*
 * Keeps a two-way mapping between four external attribute names and AttributeNameEnum members,
 * filling both of the base mapper's lookup tables when the object is constructed.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

public class AttributeEnumMapper : AttributeMapperBase
{
	public AttributeEnumMapper(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		: base(publishHandlerFactory, logger)
	{
		// Two string names differ from their enum names: "ListOfRanges" maps to MinMaxValues and
		// "UnscaledListOfRanges" to UnscaledMinMaxValues.
		this.StringToEnumAttributeMapping.Add("ListOfRanges", AttributeNameEnum.MinMaxValues);
		this.StringToEnumAttributeMapping.Add("DisplayFormat", AttributeNameEnum.DisplayFormat);
		this.StringToEnumAttributeMapping.Add("EditFormat", AttributeNameEnum.EditFormat);
		this.StringToEnumAttributeMapping.Add("UnscaledListOfRanges", AttributeNameEnum.UnscaledMinMaxValues);

		// Mirrors the forward table, so a name turned into the enum and back yields the same
		// string.
		this.EnumToStringAttributeMapping.Add(AttributeNameEnum.MinMaxValues, "ListOfRanges");
		this.EnumToStringAttributeMapping.Add(AttributeNameEnum.DisplayFormat, "DisplayFormat");
		this.EnumToStringAttributeMapping.Add(AttributeNameEnum.EditFormat, "EditFormat");
		this.EnumToStringAttributeMapping.Add(AttributeNameEnum.UnscaledMinMaxValues, "UnscaledListOfRanges");
	}
}
