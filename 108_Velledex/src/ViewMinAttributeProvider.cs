using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Business logic for handling the ViewMin attribute
/// </summary>
public class ViewMinAttributeProvider : WritableAttributeProvider
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public ViewMinAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) : 
        base(publishHandlerFactory, logger)
    {
        // GetWritableAttributes returns the forward map's keys, so this entry makes "ViewMin" the
        // one writable name.
        StringToEnumAttributeMapping.Add("ViewMin", AttributeNameEnum.ViewMin);
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ViewMin, "ViewMin");
    }
}
