/*
 * Resolves the ImageData attribute by fetching image data from the injected service for the given
 * specifier. The data is wrapped in one result with a new default status.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;


namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class ImageDataResolver : AttributeResolver
    {
        public ImageDataResolver(IEddService eddService,
                                 IAttributeValueErrorHandlerLocator errorHandlerLocator,
                                 ILogger logger)

            : base(eddService, errorHandlerLocator, logger)
        {}

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
                                        AttributeNameEnum attributeName)
        {
            // Only the attribute name decides, and the access identifier is ignored.
            return attributeName == AttributeNameEnum.ImageData;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier,
                                                                   CallHandleContext context)
        {
            // The whole specifier goes to the service, and the single result is passed with that
            // specifier to CreateMultipleResults to form the returned sequence.
            var imageData = EddService.GetImageData(attributesSpecifier);
            var attributeResult = new AttributeResult(new ConfigurationStatus(),
                                                      imageData,
                                                      AttributeNameEnum.ImageData);

            return CreateMultipleResults(attributesSpecifier, attributeResult);
        }
    }
}
