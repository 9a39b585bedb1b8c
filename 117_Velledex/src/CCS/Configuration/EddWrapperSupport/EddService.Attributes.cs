/*
 * Queries the EDD wrapper for item attributes, image data, child items and units references, and
 * turns the wrapper's results into the service's own result and status types. Each public entry
 * point first throws ObjectDisposedException once _bDisposed is set. It then turns the
 * service-level identifier into a wrapper item spec, block instance and resolved language name
 * before calling _eddWrapper. A nonzero wrapper return code becomes a StatusException carrying an
 * EddWrapperStatus, except in GetUnitsId, which returns that status instead. Attribute responses
 * are read row by row, converted by _converter and mapped back to AttributeNameEnum through
 * _attributeNameResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Fdi.Core;
using Status = Velledex.CCS.Common.Status.Status;
using EddWrapperStatus = Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper.EddWrapperStatus;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Scans the children of the given item and returns the first one whose SymbolName feature
        /// value, as a string, ordinally equals memberNameId written as a decimal string. For
        /// example, memberNameId 42 matches a feature value whose string form is "42". If nothing
        /// matches, or a feature lookup throws, the method throws StatusException with
        /// UnexpectedException, so callers never receive null.
        /// </summary>
        public EddServiceReference GetChildByMemberNameId(uint memberNameId, DdItemReferenceIdentifier ddItemReferenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            if (ddItemReferenceIdentifier == null) { throw new ArgumentNullException("ddItemReferenceIdentifier"); }

            var childrenSpecifier = new EddChildrenSpecifier(ddItemReferenceIdentifier, context);
            // The using block disposes the enumerator both on the early return for a match and
            // when an exception leaves the loop.
            using (IEnumerator<EddServiceReference> enumerator = GetChildren(childrenSpecifier).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var reference = enumerator.Current;
                    try
                    {
                        var featureName = reference.LookUpFeature(FeatureType.SymbolName);
                        // Comparing string forms lets a feature value of any type match, provided
                        // Convert.ToString produces the same digits as memberNameId.
                        if (string.CompareOrdinal(Convert.ToString(memberNameId), Convert.ToString(featureName.Value)) == 0)
                        {
                            return reference;
                        }
                    }
                    catch (Exception)
                    {
                        // Only the method name goes into the message; the caught exception is not
                        // attached to the StatusException.
                        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnexpectedException), "GetChildByMemberNameId");
                    }
                }
            }

            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnexpectedException), "GetChildByMemberNameId");
        }
        /// <summary>
        /// Fetches the image path and bytes for the item named in attributesSpecifier. Unlike
        /// GetAttributes, this passes the item spec by ref, together with the call handle and the
        /// resolved language name.
        /// </summary>
        public ImageData GetImageData(EddAttributesSpecifier attributesSpecifier)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            WrapperImageData wrapperImageData = null;
            EddWrapperErrorStruct wrapperErrorStruct = default(EddWrapperErrorStruct);
            var itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(attributesSpecifier.DdItemReferenceIdentifier);
            var blockInstance = GetBlockInstanceFromRefId(attributesSpecifier.DdItemReferenceIdentifier);
            var wrapperLanguageName = ResolveLanguageName(attributesSpecifier.Context.Context.LanguageName);
            var result = _eddWrapper.GetImageData(ref itemSpec, blockInstance, attributesSpecifier.Context.CallHandle, wrapperLanguageName, out wrapperImageData, out wrapperErrorStruct);

            if (result == 0)
            {
                // The cast requires Data to be a byte[]; any other type throws
                // InvalidCastException here rather than a StatusException.
                return new ImageData(wrapperImageData.Path, (byte[])wrapperImageData.Data);
            }

            // The status takes its code and type from the wrapper's error struct; the raw return
            // value appears only in the message text.
            throw new StatusException(new EddWrapperStatus(new EddWrapperError(wrapperErrorStruct.ercode, _wrapperInforResolver.GetErrorType(wrapperErrorStruct.erType))),
                string.Format("EddWrapper:GetImageData failed. Error code: {0}", result));
        }

        /// <summary>
        /// Returns one AttributeResult per row of the wrapper response, in row order, so the count
        /// follows the response rather than the request. A failure of the whole call throws. A
        /// failure in a single row is recorded in that row's status, so the remaining rows are
        /// still returned.
        /// </summary>
        public IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            WrapperAttributeResponse wrapperAttributeResponse = null;
            var rowCount = 0u;

            var attributes = new List<AttributeResult>();

            int result = 0;

            // Requested attribute names keep the specifier's order when they are resolved to
            // wrapper enums.
            var enums = attributesSpecifier.Attributes.Select(attributeSpecifier => attributeSpecifier.AttributeName).ToList();
            // The block instance is cast to uint because the workspace takes an unsigned value.
            var wrapperWorkspace = new WrapperWorkspace((uint)GetBlockInstanceFromRefId(attributesSpecifier.DdItemReferenceIdentifier), attributesSpecifier.Context);
            var wrapperItemSpec = _itemSpecResolver.GetEddWrapperItemSpec(attributesSpecifier.DdItemReferenceIdentifier);
            var wrapperAttributeEnums = _attributeNameResolver.ResolveEddWrapperAttributeNames(enums);
            var wrapperWorkspaceInformation = _wrapperInforResolver.ResolveEddWrapperItemType(wrapperWorkspace);
            var wrapperLanguageName = ResolveLanguageName(attributesSpecifier.Context.Context.LanguageName);
            result = _eddWrapper.GetAttributes(wrapperItemSpec, wrapperWorkspaceInformation, wrapperAttributeEnums, wrapperLanguageName, out wrapperAttributeResponse);
            if (result == 0)
            {
                rowCount = wrapperAttributeResponse.GetAttributeCount();
            }
            else
            {
                // With no response object, the error uses the raw return value as its code and
                // ExecutionStatus as its type; otherwise the response's own status supplies both.
                if (wrapperAttributeResponse == null)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(ErrorType.ExecutionStatus))),
                    string.Format("EddWrapper:GetAttributes failed. Error code: {0}", result));
                }
                var responseStatus = wrapperAttributeResponse.GetAttributeResponseStatus();
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(responseStatus.ercode, _wrapperInforResolver.GetErrorType(responseStatus.erType))),
                    string.Format("EddWrapper:GetAttributes failed. Error code: {0}", result));
            }
            var rowIndex = 0u;
            // rowValue is declared outside the loop and ConvertToObject sets it again for every row, so
            // a row cannot see the previous row's value.
            object rowValue = null;
            while (rowIndex < rowCount)
            {
                WrapperAttributeEnum wrapperAttributeEnum = default(WrapperAttributeEnum);
                WrapperValueArgument valueArgument = default(WrapperValueArgument);
                EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);

                AttributeResult attributeResult = null;

                try
                {
                    wrapperAttributeResponse.GetAttributeRow(rowIndex, out wrapperAttributeEnum, out valueArgument, out errorStruct);
                    _converter.ConvertToObject(valueArgument, out rowValue);

                    Status status;
                    object resolveAttributeValue = null;

                    // An ExecutionStatus error type marks the row as successful. A null converted
                    // value then gives a success status with a null result value.
                    if (errorStruct.erType == ErrorType.ExecutionStatus)
                    {
                        status = new ConfigurationStatus();

                        if (rowValue != null)
                        {
                            // The resolver is chosen per attribute name, so each attribute can
                            // post-process its raw converted value in its own way.
                            resolveAttributeValue = _attributeValueResolverLocator.GetAttributeValueResolver(_attributeNameResolver.ResolveAttributeSpecifierNameEnum(wrapperAttributeEnum))
                                .ResolveAttributeValue(rowValue);
                        }
                    }
                    else
                    {
                        // Error rows keep a null value but still carry the resolved attribute
                        // name, so callers can tell which attribute failed.
                        status = new EddWrapperStatus(new EddWrapperError(errorStruct.ercode, _wrapperInforResolver.GetErrorType(errorStruct.erType)));
                    }

                    attributeResult = new AttributeResult(status, resolveAttributeValue, _attributeNameResolver.ResolveAttributeSpecifierNameEnum(wrapperAttributeEnum));
                }
                catch (Exception)
                {
                    // If reading or converting a row throws, the response-level status is recorded
                    // under NotDefined and the loop continues with the next row.
                    var responseError = wrapperAttributeResponse.GetAttributeResponseStatus();
                    attributeResult = new AttributeResult(
                        new EddWrapperStatus(new EddWrapperError(responseError.ercode,
                            _wrapperInforResolver.GetErrorType(responseError.erType))), null, AttributeNameEnum.NotDefined);
                }
                attributes.Add(attributeResult);
                rowIndex++;
            }
            return attributes;
        }

        /// <summary>
        /// A private variant that takes an already resolved item spec and workspace, and fills
        /// attributePairs with raw converted values keyed by AttributeNameEnum, without applying
        /// any value resolver. It is stricter than GetAttributes: a row-count mismatch or any row
        /// error throws instead of being recorded.
        /// </summary>
        private void GetAttributeByName(ItemSpec itemSpec, WrapperWorkspaceInformation wrapperWorkspaceInformation,
            WrapperAttributeEnum[] wrapperAttributeEnums, CallHandleContext context, out IDictionary<AttributeNameEnum, object> attributePairs)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            WrapperAttributeResponse wrapperAttributeResponse = null;
            int result = 0;
            var rowCount = 0u;
            WrapperAttributeEnum wrapperAttributeEnum = default(WrapperAttributeEnum);
            WrapperValueArgument valueArgument = default(WrapperValueArgument);
            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);

            // The dictionary is assigned before the wrapper call, as the out parameter requires,
            // and is populated only in the row loop.
            attributePairs = new Dictionary<AttributeNameEnum, object>();
            var wrapperLanguageName = ResolveLanguageName(context.Context.LanguageName);
            result = _eddWrapper.GetAttributes(ref itemSpec, ref wrapperWorkspaceInformation, wrapperAttributeEnums, wrapperLanguageName, out wrapperAttributeResponse);
            if (result == 0)
            {
                rowCount = wrapperAttributeResponse.GetAttributeCount();
            }
            else
            {
                // The same fallback as in GetAttributes applies: the raw return value is used when
                // there is no response to read a status from.
                if (wrapperAttributeResponse == null)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(result, _wrapperInforResolver.GetErrorType(ErrorType.ExecutionStatus))),
                    string.Format("EddWrapper:GetAttributeByName failed. Error code: {0}", result));
                }

                var responseError = wrapperAttributeResponse.GetAttributeResponseStatus();
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(responseError.ercode, _wrapperInforResolver.GetErrorType(responseError.erType))),
                    string.Format("EddWrapper:GetAttributeByName failed. Error code: {0}", result));
            }

            // Every requested enum must produce exactly one row. For example, three enums with two
            // rows throws a StatusException with error code 0.
            if (rowCount != wrapperAttributeEnums.Count())
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(0, _wrapperInforResolver.GetErrorType(ErrorType.ExecutionStatus))),
                    string.Format("EddWrapper:GetValueArrayElement row count={0} enum count={1}", rowCount, wrapperAttributeEnums.Count()));
            }

            for (uint rowIndx = 0; rowIndx < rowCount; rowIndx++)
            {
                object rowValue = null;
                wrapperAttributeResponse.GetAttributeRow(rowIndx, out wrapperAttributeEnum, out valueArgument, out errorStruct);
                _converter.ConvertToObject(valueArgument, out rowValue);
                // A non-ExecutionStatus row aborts the whole call, discarding any pairs already
                // added.
                if (errorStruct.erType != ErrorType.ExecutionStatus)
                {
                    throw new StatusException(new EddWrapperStatus(new EddWrapperError(errorStruct.ercode, _wrapperInforResolver.GetErrorType(errorStruct.erType))),
                        string.Format("EddWrapper:GetAttributeByName failed. Error code: {0}", errorStruct.ercode));
                }
                var eddWrapperAttributeEnum = _attributeNameResolver.ResolveAttributeSpecifierNameEnum(wrapperAttributeEnum);
                // Dictionary.Add throws ArgumentException if two rows resolve to the same
                // AttributeNameEnum.
                attributePairs.Add(eddWrapperAttributeEnum, rowValue);
            }
        }

        /// <summary>
        /// Looks up the units item for the referenced variable. Wrapper failures come back as a
        /// returned status rather than an exception, and unitsRefId is null on every nonzero
        /// wrapper result.
        /// </summary>
        public Status GetUnitsId(CallHandleContext context, DdItemReferenceIdentifier unitsUpdateRefId,
            out EddServiceReferenceIdentifier unitsRefId)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            var wrapperRefIdReplicator =
                _eddServiceWrapperReferenceFactory.GetWrapperReferenceReplicator(unitsUpdateRefId);
            EddWrapper.Interop.WrapperReference wrapperUnitsRefId = default(EddWrapper.Interop.WrapperReference);
            var blockInstance = GetBlockInstanceFromRefId(unitsUpdateRefId);
            var wrapperLanguageName = ResolveLanguageName(context.Context.LanguageName);
            var result = _eddWrapper.GetUnitsId(wrapperRefIdReplicator, blockInstance, context.CallHandle, wrapperLanguageName, out wrapperUnitsRefId, out errorStruct);

            if (result != 0)
            {
                // Only this code is turned into a Success status, so a successful return can still
                // leave unitsRefId null and callers must check it.
                if(result == -1735) // pertinent when a variable has no assigned units
                {
                    unitsRefId = null;
                    return new ConfigurationStatus(CommonStatus.Success);
                }


                unitsRefId = null;
                return new EddWrapperStatus(new EddWrapperError(errorStruct.ercode, _wrapperInforResolver.GetErrorType(errorStruct.erType)));
            }

            // The resulting identifier combines the resolved item type with an access key built
            // from the original reference plus the units item's attribute access key.
            var itemReferenceIdentifier = BuildReferenceIdentifier(wrapperUnitsRefId);
            unitsRefId = new EddServiceReferenceIdentifier(
                itemReferenceIdentifier.ResolvedItemType,
                _refIdBuilder.MakeFullValueAccessKey(unitsUpdateRefId, itemReferenceIdentifier.AttributeAccessKey));

            return new ConfigurationStatus();
        }
    }
}
