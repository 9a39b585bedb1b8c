using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Business logic for handling the ViewMax attribute
/// </summary>
public class ViewMaxAttributeProvider : WritableAttributeProvider
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public ViewMaxAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) :
        base(publishHandlerFactory, logger)
    {
        // GetWritableAttributes returns the forward map's keys, so this entry makes "ViewMax" the
        // one writable name.
        StringToEnumAttributeMapping.Add("ViewMax", AttributeNameEnum.ViewMax);
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ViewMax, "ViewMax");
    }
}
