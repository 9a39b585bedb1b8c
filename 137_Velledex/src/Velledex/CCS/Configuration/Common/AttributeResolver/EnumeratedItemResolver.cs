/*
 * Resolves the EnumeratedItem attribute by matching a variable's current device value against the
 * enumeration entries the EDD service lists for it. GetEddServiceReferences first fetches those
 * entries as children of an Enumerations key, and only when that status is successful does
 * GetAttributes read the unscaled value from the device workspace. The value's quality picks the
 * outcome. Default and usable values are matched to an entry, giving a described item or an
 * undescribed one carrying the raw number. Other qualities give BadQualityDataNotUsable with no
 * value. The single result is then passed to the base class's CreateMultipleResults.
 */
namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using System;
    using System.Collections.Generic;

    using Velledex.CCS.Common.Data.Enumeration;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    public class EnumeratedItemResolver : AttributeResolver
    {
        /// <summary>
        /// Supplies the device workspace handle and the unscaled value read in GetAttributes.
        /// </summary>
        private readonly IWorkspaceDirector _workspaceDirector;

        public EnumeratedItemResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, IWorkspaceDirector workspaceDirector, ILogger logger) : base(eddService, errorHandlerLocator, logger)
        {
            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }

            _workspaceDirector = workspaceDirector;
        }

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            return attributeName == AttributeNameEnum.EnumeratedItem;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            IEnumerable<EddServiceReference> eddServiceReferences;
            Status eddServiceReferencesStatus = GetEddServiceReferences(attributesSpecifier, out eddServiceReferences, context);

            AttributeResult attributeResult;
            // Stays null unless a value of default or usable quality was read, so a failed lookup
            // or bad quality yields a result without a value.
            object result = null;

            if (eddServiceReferencesStatus.IsSuccessful)
            {
                uint unsigned;

                GetValueSpecifier getUnscaledValueSpecifier = new GetValueSpecifier(attributesSpecifier.DdItemReferenceIdentifier, _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Device), context.Context);

                // The asynchronous read is used synchronously by passing an empty callback and
                // waiting for the outcome in EndGetUnscaledValue on the returned handle.
                Value value = _workspaceDirector.EndGetUnscaledValue(_workspaceDirector.BeginGetUnscaledValue(getUnscaledValueSpecifier, context, asyncResult => { }, null));

                if (value.Quality.IsDefault)
                {
                    bool found = false;

                    // Entries are compared as unsigned 32-bit numbers, so a raw value of 3 matches
                    // the first entry whose Value feature converts to 3; a negative raw value
                    // makes Convert.ToUInt32 throw.
                    unsigned = Convert.ToUInt32(value.Data);

                    foreach (EddServiceReference reference in eddServiceReferences)
                    {
                        IFeature enumVal = reference.LookUpFeature(FeatureType.Value);

                        if (Convert.ToUInt32(enumVal.Value) == unsigned)
                        {
                            IFeature enumDesc = reference.LookUpFeature(FeatureType.Description);
                            IFeature enumHelp = reference.LookUpFeature(FeatureType.Help);

                            // The last argument is true only in this default-quality branch, and
                            // the usable branch below passes false. Help that is not defined
                            // becomes an empty Help flagged as not defined.
                            result = new CurrentEnumeratedItem(Convert.ToUInt32(enumVal.Value), enumDesc.Value.ToString(), enumHelp.IsDefined ? new Help((string)enumHelp.Value, true) : new Help("", false), true);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        // No entry matched, so only the raw number is kept, e.g. a value of 7 when
                        // the entries list just 1, 2 and 3.
                        result = new UndescribedEnumeratedItem(Convert.ToUInt32(value.Data));
                    }

                    // Once a value has been read and resolved, the lookup status is replaced with
                    // a fresh ConfigurationStatus.
                    eddServiceReferencesStatus = new ConfigurationStatus();
                }
                else if (value.Quality.IsUsable)
                {
                    bool found = false;

                    unsigned = Convert.ToUInt32(value.Data);

                    foreach (EddServiceReference reference in eddServiceReferences)
                    {
                        IFeature enumVal = reference.LookUpFeature(FeatureType.Value);

                        if (Convert.ToUInt32(enumVal.Value) == unsigned)
                        {
                            IFeature enumDesc = reference.LookUpFeature(FeatureType.Description);
                            IFeature enumHelp = reference.LookUpFeature(FeatureType.Help);

                            result = new CurrentEnumeratedItem(Convert.ToUInt32(enumVal.Value), enumDesc.Value.ToString(), enumHelp.IsDefined ? new Help((string)enumHelp.Value, true) : new Help("", false), false);
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        result = new UndescribedEnumeratedItem(Convert.ToUInt32(value.Data));
                    }

                    eddServiceReferencesStatus = new ConfigurationStatus();
                }
                else
                {
                    // Any quality that is neither default nor usable leaves result null.
                    eddServiceReferencesStatus = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.BadQualityDataNotUsable);
                }
            }

            attributeResult = new AttributeResult(eddServiceReferencesStatus, result, AttributeNameEnum.EnumeratedItem);

            return CreateMultipleResults(attributesSpecifier, attributeResult);
        }

        private Status GetEddServiceReferences(EddAttributesSpecifier attributesSpecifier, out IEnumerable<EddServiceReference> eddServiceReferences, CallHandleContext context)
        {
            Status status = new ConfigurationStatus();

            try
            {
                IDdAttributeAccessIdentifier ddAttributeAccessIdentifier = attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier;

                if (ddAttributeAccessIdentifier == null)
                {
                    // Only ObjectDisposedException is caught below, so this ArgumentException
                    // reaches the caller.
                    throw new ArgumentException($"{nameof(attributesSpecifier)}.{nameof(attributesSpecifier.DdItemReferenceIdentifier)} is not an {nameof(IDdAttributeAccessIdentifier)}");
                }

                List<ReferenceIdentifierElement> elements = new List<ReferenceIdentifierElement>();
                // The Enumerations element with index 0 is appended after the attribute access
                // key's own elements, forming the key whose children are requested.
                ReferenceIdentifierElement element = new ReferenceIdentifierElement(ItemTypeEnum.Enumerations, 0);
                elements.AddRange(ddAttributeAccessIdentifier.AttributeAccessKey.KeyElements);
                elements.Add(element);

                CompoundKey key = new CompoundKey(elements);

                EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Enumerations, key), context);
                eddServiceReferences = EddService.GetChildren(childrenSpecifier);

                // A null answer from the service is reported as ItemNotFound, and the out value
                // stays null.
                if (eddServiceReferences == null)
                {
                    status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ItemNotFound);
                }
            }
            catch (ObjectDisposedException)
            {
                // A disposed service gives an ObjectDisposed status and a null reference set
                // instead of an exception.
                status = new ConfigurationStatus(StatusCodes.CommonStatus.ObjectDisposed);
                eddServiceReferences = null;
            }

            return status;
        }
    }
}
