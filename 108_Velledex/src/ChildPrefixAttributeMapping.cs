/*
 * Extends the item-id attribute provider so it also recognizes a "ChildPrefix" attribute,
 * registering that name in both its string-to-enum and enum-to-string maps.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Core;

public class ChildPrefixAttributeMapping : ItemIdAttributeProvider
{
    #region Construction

    public ChildPrefixAttributeMapping(
        IPublishHandlerFactory publisherFactory,
        Velledex.CCS.Common.Logging.Interfaces.ILogger logger)
        : base(publisherFactory, logger)
    {
        this.StringToEnumAttributeMapping.Add("ChildPrefix", AttributeNameEnum.ChildPrefix);
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.ChildPrefix, "ChildPrefix");
    }

    #endregion
}
