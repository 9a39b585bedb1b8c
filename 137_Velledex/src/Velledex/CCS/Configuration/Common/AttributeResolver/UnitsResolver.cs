/*
 * Resolves the units attribute of a variable. GetArithmeticUnits first uses a non-empty constant
 * units value from the error-handled results. Without one, it asks the EDD service for the
 * variable that holds the units and reads that variable's unscaled value through the workspace
 * director. An enumerated or double units variable has its value matched against the enumeration
 * children to find a symbol name. An ASCII units variable has its text used as the units. Failure
 * statuses and a disposed asynchronous operation come back as results with null units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Data.Units;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public abstract class UnitsResolver : AttributeResolver
    {
        /// <summary>
        /// Supplies the call context, for dependency recording and the workspace handle, and
        /// performs the blocking value read. The constructor guarantees it is not null.
        /// </summary>
        protected IWorkspaceDirector WorkspaceDirector { get; set; }
        const AttributeNameEnum AttributeName = AttributeNameEnum.Units;
        protected UnitsResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger, IWorkspaceDirector workspaceDirector)
            : base(eddService, errorHandlerLocator, logger)
        {
            // Failing at construction stops a later null dereference in
            // GetUnitRelationDefinedUnits.
            if (workspaceDirector == null)
                throw new ArgumentNullException("workspaceDirector");

            WorkspaceDirector = workspaceDirector;
        }

        protected AttributeResult GetArithmeticUnits(EddAttributesSpecifier attributesSpecifier,
            IEnumerable<AttributeResult> errorHandledResults, CallHandleContext context)
        {
            // A constant units string takes precedence over units held by a related variable.
            // Either null or an empty string falls through to the related-variable lookup.
            var attributeResult = FetchAttribute(errorHandledResults, AttributeNameEnum.ConstantUnits, true);
            var data = attributeResult.Value;
            if (data == null || data.ToString().Length == 0)
            {
                return  GetUnitRelationDefinedUnits(attributesSpecifier, context);
            }
            // Constant units never come from a default value, so isDefault is passed as false.
            return new AttributeResult(new ConfigurationStatus(), new ArithmeticUnits(false, data.ToString()), AttributeNameEnum.Units);
        }

        private AttributeResult GetUnitRelationDefinedUnits(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            AttributeResult attributeResult;
            try
            {
                var referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
                EddServiceReferenceIdentifier unitsRefId;
                var status = EddService.GetUnitsId(context, attributesSpecifier.DdItemReferenceIdentifier, out unitsRefId);
                // When GetUnitsId fails, its status is returned as-is with null units, and no
                // value is read.
                if (status.IsSuccessful)
                {
                    var referenceIdentifier = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(
                        unitsRefId.ResolvedItemType, unitsRefId.AttributeAccessKey, unitsRefId.AttributeAccessKey);

                    var callContext = WorkspaceDirector.CallContextManager.GetCallContext(context.CallHandle);
                    // The units variable is registered in the current call's dependency recorder
                    // before its value is read.
                    callContext.DependencyRecorder.RecordDependency(referenceIdentifier);

                    var ws = callContext.Workspace.WorkspaceHandle;

                    var specifier = new GetValueSpecifier(referenceIdentifier, ws, context.Context);

                    // EndGetUnscaledValue is called right after Begin, so the read is effectively
                    // synchronous and the empty callback does no work.
                    var asyncResult = WorkspaceDirector.BeginGetUnscaledValue(specifier, context, result => { }, null);
                    var dataQuality = WorkspaceDirector.EndGetUnscaledValue(asyncResult);
                    var parameterType = EddService.GetParameterTypeAndSize(referenceIdentifier, context).Type;
                    switch (parameterType)
                    {
                        case VariableTypeEnum.Enumerated:
                        case VariableTypeEnum.Double:
                            var attRefId = MakeAttKeyRefIdentifier(referenceIdentifier,
                                parameterType == VariableTypeEnum.Enumerated
                                    ? ItemTypeEnum.Enumerations
                                    : ItemTypeEnum.Enumerations);
                            var collection = EddService.GetChildren(new EddChildrenSpecifier(attRefId, context));
                            object calculatedUnits = null;
                            ConfigurationStatus unitsStatus;
                            // Both default and usable values are accepted, and isDefault records
                            // which one it was. For example, data 3 matching a child whose Value
                            // converts to 3 yields that child's SymbolName. If no child matches,
                            // the result is UndescribedUnits(3). Both outcomes carry a successful
                            // status.
                            if (dataQuality.Quality.IsDefault || dataQuality.Quality.IsUsable)
                            {
                                var isDefault = dataQuality.Quality.IsDefault;
                                // Convert.ToUInt32 throws for data that is negative, too large or
                                // not convertible. That exception is not caught here.
                                var index = Convert.ToUInt32(dataQuality.Data);
                                var foundItem = false;
                                foreach (var eddChild in collection)
                                {
                                    if (Convert.ToUInt32(eddChild.LookUpFeature(FeatureType.Value).Value) == index)
                                    {
                                        var value = eddChild.LookUpFeature(FeatureType.SymbolName).Value.ToString();
                                        calculatedUnits = new ArithmeticUnits(isDefault, value);
                                        foundItem = true;
                                        // The first matching child wins, so children that share a
                                        // value never override it.
                                        break;
                                    }
                                }
                                if (!foundItem)
                                    calculatedUnits = new UndescribedUnits(index);

                                unitsStatus = new ConfigurationStatus();
                            }
                            else
                                unitsStatus = new ConfigurationStatus(ConfigurationStatusCode.InvalidAttributeForVariable);

                            // For unusable quality, calculatedUnits stays null and the status is
                            // InvalidAttributeForVariable.
                            attributeResult = new AttributeResult(unitsStatus, calculatedUnits, AttributeNameEnum.Units);
                            break;
                        case VariableTypeEnum.Ascii:
                            // Unlike the enumerated case, ASCII text is used only when the quality
                            // is usable. A value that is only default is rejected.
                            if (dataQuality.Quality.IsUsable)
                                attributeResult = new AttributeResult(new ConfigurationStatus(), new ArithmeticUnits(dataQuality.Quality.IsDefault, dataQuality.Data.ToString()), AttributeNameEnum.Units);
                            else
                                attributeResult = new AttributeResult(new ConfigurationStatus(ConfigurationStatusCode.InvalidAttributeForVariable), null, AttributeNameEnum.Units);
                            break;
                        default:
                            // Other parameter types escape as a StatusException, because only
                            // ObjectDisposedException is caught below.
                            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidVariableType), "");
                    }
                }
                else
                    attributeResult = new AttributeResult(status, null, AttributeNameEnum.Units);

            }
            catch (ObjectDisposedException)
            {
                // A disposed object during the read is reported as an untracked asynchronous
                // operation instead of an exception.
                attributeResult = new AttributeResult(new ConfigurationStatus(CommonStatus.AsyncOperationNotTracked), null, AttributeNameEnum.Units);
            }

            return attributeResult;
        }

        /// <summary>
        /// Extends the units reference's value key by one element, which is the item type with
        /// index 0, to address that item's children. ToList copies the key elements, so the source
        /// key is left unchanged.
        /// </summary>
        private AttributeKeywordReferenceIdentifier MakeAttKeyRefIdentifier(IdedValueItemReferenceIdentifier unitRefIdentifier, ItemTypeEnum itemType)
        {
            var referenceIdentifierElement = new ReferenceIdentifierElement(itemType, 0U);

            var referenceIdentifierElementList = unitRefIdentifier.ValueAccessKey.KeyElements.ToList();
            referenceIdentifierElementList.Add(referenceIdentifierElement);

            var compoundKey = new CompoundKey(referenceIdentifierElementList);
            return new AttributeKeywordReferenceIdentifier(itemType, compoundKey);
        }
    }

}
