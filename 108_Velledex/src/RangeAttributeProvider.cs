/*
 * Extends the variable attribute tables of AttributeMapperBase with four range and format names;
 * because the base constructor runs first, these are added after its sixteen pairs.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Business logic for handling the range and format attributes provided by a Variable
/// </summary>
public class RangeAttributeProvider : AttributeMapperBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public RangeAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) :
        base(publishHandlerFactory, logger)
    {
        // Here the public names differ from the enum members: "ListOfRanges" is MinMaxValues and
        // "UnscaledListOfRanges" is UnscaledMinMaxValues, so both tables must list these pairs
        // explicitly.
        StringToEnumAttributeMapping.Add("ListOfRanges", AttributeNameEnum.MinMaxValues);
        StringToEnumAttributeMapping.Add("DisplayFormat", AttributeNameEnum.DisplayFormat);
        StringToEnumAttributeMapping.Add("EditFormat", AttributeNameEnum.EditFormat);
        StringToEnumAttributeMapping.Add("UnscaledListOfRanges", AttributeNameEnum.UnscaledMinMaxValues);

        EnumToStringAttributeMapping.Add(AttributeNameEnum.MinMaxValues, "ListOfRanges");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.DisplayFormat, "DisplayFormat");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.EditFormat, "EditFormat");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.UnscaledMinMaxValues, "UnscaledListOfRanges");
    }
}
