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
        // The AttributeMapperBase constructor runs first and has already added the general
        // variable names. These four add the range and format names on top.
        StringToEnumAttributeMapping.Add("ListOfRanges", AttributeNameEnum.Vlv);
        StringToEnumAttributeMapping.Add("DisplayFormat", AttributeNameEnum.VDispFM);
        StringToEnumAttributeMapping.Add("EditFormat", AttributeNameEnum.VEditFM);
        StringToEnumAttributeMapping.Add("UnscaledListOfRanges", AttributeNameEnum.RawVlv);

        // Each reverse entry mirrors a forward entry above. The two maps must stay paired.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Vlv, "ListOfRanges");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.VDispFM, "DisplayFormat");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.VEditFM, "EditFormat");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.RawVlv, "UnscaledListOfRanges");
    }
}
