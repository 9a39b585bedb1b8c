/*
 * Resolves the Units attribute for items whose access key ends in an axis element, building on
 * UnitsResolver. GetAttributes rebuilds the request so that the EDD service is asked only for the
 * Units of the same item. It passes the service results through the inherited error handling and
 * the arithmetic units step. It then hands the single units result, together with the caller's
 * original specifier, to CreateMultipleResults. A disposed service yields a single ObjectDisposed
 * Units result.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AxisUnitsResolver : UnitsResolver
    {
        public AxisUnitsResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger, IWorkspaceDirector workspaceDirector)
            : base(eddService, errorHandlerLocator, logger, workspaceDirector)
        {
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier,
            AttributeNameEnum attributeName)
        {
            // Only the last key element decides: a key ending in an Axis element qualifies for
            // Units alone, and any other ending for nothing. A null identifier or an empty
            // KeyElements throws from the member access or from Last.
            if (ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements.Last().ItemType == ItemTypeEnum.Axis)
            {
                return attributeName == AttributeNameEnum.Units;
            }

            return false;
        }

        public override IEnumerable<AttributeResult> GetAttributes(
            EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            IEnumerable<AttributeResult> result;
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }
            try
            {
                var attributeSpecifierList = new List<AttributeSpecifier>();

                var attributeSpecifier = new AttributeSpecifier(AttributeNameEnum.Units);
                attributeSpecifierList.Add(attributeSpecifier);

                // The new specifier keeps the caller's item reference and context but requests
                // Units alone, whatever attributes the caller asked for.
                var attrSpecifier = new EddAttributesSpecifier(attributesSpecifier.DdItemReferenceIdentifier,
                    attributeSpecifierList, context);

                IEnumerable<AttributeResult> eddResult;

                eddResult = EddService.GetAttributes(attrSpecifier);

                var attRes = GetUnitsResult(attributesSpecifier, eddResult, context);

                // The caller's original specifier, not the Units-only one, is handed on together
                // with the single units result.
                result = CreateMultipleResults(attributesSpecifier, attRes);
            }
            catch (ObjectDisposedException)
            {
                var attRes = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed),
                    null, AttributeNameEnum.Units);
                result = new List<AttributeResult>() { attRes };
            }
            return result;
        }

        private AttributeResult GetUnitsResult(EddAttributesSpecifier attributesSpecifier, IEnumerable<AttributeResult> eddServiceAttributeResults, CallHandleContext context)
        {
            // HandleAttributeResultError is applied to every service result, and ToList
            // materializes the list before GetArithmeticUnits sees it, so the handling runs once
            // per result.
            var verifiedErrorValues = eddServiceAttributeResults.Select(HandleAttributeResultError).ToList();
            return GetArithmeticUnits(attributesSpecifier, verifiedErrorValues, context);
        }
    }
}
