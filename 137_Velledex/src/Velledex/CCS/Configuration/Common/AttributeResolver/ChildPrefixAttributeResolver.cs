namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Fdi.Core;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Constants;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Prefix Attribute Resolver used for resolving attribute PREFIX for Parameter Records and Arrays.
    /// Have only one child to find out Slot number in AttributeAccessKey.
    /// </summary>
    public class ChildPrefixAttributeResolver : AttributeResolver
    {
        /// <summary>
        ///     initializes the class
        /// </summary>
        /// <param name="eddService"> Edd Service</param>
        /// <param name="errorHandlerLocator"> Error handler</param>
        /// <param name="logger">logger to be used</param>
        public ChildPrefixAttributeResolver(
            IEddService eddService, 
            IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
            : base(eddService, errorHandlerLocator, logger)
        {
        }

        /// <summary>
        ///     Gets the prefix attribute according to IDdAttributeAccessIdentifier
        /// </summary>
        /// <param name="attributesSpecifier"> Attribute specifier</param>
        /// <param name="context"> Call Handle Context</param>
        /// <returns>AttributeResult to the prefix attribute</returns>
        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            // A direct cast, so a specifier whose identifier is not an IdedItemReferenceIdentifier
            // throws InvalidCastException.
            var accessIdentifier = (IdedItemReferenceIdentifier)attributesSpecifier.DdItemReferenceIdentifier;
            // The prefix stays empty on every failure path, so the caller gets an empty string
            // together with the error status.
            var prefix = string.Empty;
            var status = (Status)new ConfigurationStatus();
            // The kind of the item is taken from the last key element. This throws if there are no
            // key elements.
            var itemType = accessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType;
            switch (itemType)
            {
                // Only parameter records and arrays have a prefix. Every other item type gets
                // InvalidParentRecordType.
                case ItemTypeEnum.ParamRecordRef:
                case ItemTypeEnum.ArrayRef:
                    var builder = new ReferenceIdentifierBuilder();
                    var childSpecifier = new EddChildrenSpecifier(accessIdentifier, context);
                    var children = EddService.GetChildren(childSpecifier).ToList();

                    // A record or array with no members cannot yield a prefix.
                    if (!children.Any())
                    {
                        status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidRecord);
                    }
                    else
                    {
                        // Only the first member is used. Its access key is appended to the parent
                        // identifier so that its own children can be listed.
                        var firstChild = children.First();
                        childSpecifier = new EddChildrenSpecifier(
                            builder.CreateAppendedDdItemReferenceIdentifier(
                                accessIdentifier, firstChild.EddServiceReferenceIdentifier.AttributeAccessKey, 1),
                            context);

                        // The prefix comes from the first grandchild, reached through parent, then
                        // first child, then first child of that.
                        children = EddService.GetChildren(childSpecifier).ToList();
                        if (children.Any())
                        {
                            // The value feature must hold a string, or the cast throws. For
                            // example, "Slot3" gives "Slot3_", and a null value gives "_".
                            prefix = (string)children.First().LookUpFeature(FeatureType.Value).Value + "_";
                        }
                        else
                        {
                            // A first member without children of its own is also treated as an
                            // invalid record.
                            status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidRecord);
                        }
                    }

                    break;
                default:
                    status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidParentRecordType);
                    break;
            }

            // The result is always reported under Prefix, whatever attribute names the specifier
            // holds.
            var finalResult = new AttributeResult(status, prefix, AttributeNameEnum.ChildPrefix);

            return CreateMultipleResults(attributesSpecifier, finalResult);
        }

        /// <summary>
        ///  Determines of the AttributeName and IDdAttributeAccessIdentifier for a given
        ///     AttributeSpecifier is supported by the resolver.
        /// </summary>
        /// <param name="ddAttributeAccessIdentifier">DDAttribute AccessIdentifier</param>
        /// <param name="attributeName">attribute name</param>
        /// <returns>True if ddAttribute is supported by the resolver</returns>
        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            // Only the attribute name is checked here. Unsupported item types are only rejected
            // later, in GetAttributes.
            return attributeName == AttributeNameEnum.ChildPrefix;
        }
    }
}
