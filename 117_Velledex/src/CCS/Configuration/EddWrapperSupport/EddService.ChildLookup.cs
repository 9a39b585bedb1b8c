/*
 * Looks up the children, list elements and template default values of an EDD item by calling the
 * EDD wrapper and turning its results into service references or CCS values. Every public method
 * first checks _bDisposed and throws ObjectDisposedException once the service is disposed. The
 * child lookups build an EddChildrenSpecifier from the caller's reference and context, call
 * GetChildren, and then pick one child by item type, feature name or index category. When a
 * wrapper call returns a nonzero code, it is raised as a StatusException carrying the wrapper's
 * error code and its resolved error type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Velledex.CCS.Common.Data;
using EddWrapper;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Common.ReferenceBuilder;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Asks the wrapper for all template defaults of the item in the caller's language, then
        /// turns each one into a reference identifier and a converted value. A default whose
        /// raw-to-CCS conversion fails is left out, so the result can hold fewer entries than the
        /// wrapper reported.
        /// </summary>
        public IEnumerable<DdTemplateDefault> GetDdTemplateDefaults(DdItemReferenceIdentifier referenceIdentifier,
            CallHandleContext context)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            var itemSpec = _itemSpecResolver.GetEddWrapperItemSpec(referenceIdentifier);

            List<DdTemplateDefault> ddTemplateDefaults = new List<DdTemplateDefault>();

            string language = ResolveLanguageName(context.Context.LanguageName);

            WrapperDefaultValues wrapperDefaultValues = default(WrapperDefaultValues);

            EddWrapperErrorStruct eddWrapperErrorStruct = default(EddWrapperErrorStruct);

            // Any nonzero return is a failure, and the error struct is filled in. The loop below
            // runs only after a successful call.
            if (_eddWrapper.GetTemplateDefaultValues(0,ref itemSpec,context.CallHandle,language,out wrapperDefaultValues,out eddWrapperErrorStruct) != 0)
            {
                throw new StatusException(new EddWrapperStatus(new EddWrapperError(eddWrapperErrorStruct.ercode, _wrapperInforResolver.GetErrorType(eddWrapperErrorStruct.erType))),
                        $"Error code and type returned from Edd Wrapper: {eddWrapperErrorStruct.ercode}, {eddWrapperErrorStruct.erType}");
            }

            uint numberOfDefaults = 0;

            // With a count of zero the loop body never runs and an empty list is returned.
            wrapperDefaultValues.GetDefaultValueCount(out numberOfDefaults);

            for(uint index = 0; index < numberOfDefaults; index++)
            {
                WrapperDefaultValue defaultValue = default(WrapperDefaultValue);
                wrapperDefaultValues.GetDefaultValue(index,out defaultValue);
                EddWrapper.Interop.WrapperReference reference = default(EddWrapper.Interop.WrapperReference);
                defaultValue.GetReference(out reference);
               
                WrapperValueArgument value = default(WrapperValueArgument);
                defaultValue.GetValue(out value);

                // The wrapper reference is first turned into a service identifier, whose resolved
                // item type and attribute access key give the full value reference for this
                // default.
                EddServiceReferenceIdentifier eddRefId = BuildReferenceIdentifier(reference); 

                var defaultValueReferenceIdentifier =
                    _refIdBuilder.MakeFullValueReferenceIdentifier(eddRefId.ResolvedItemType,
                        eddRefId.AttributeAccessKey,
                        eddRefId.AttributeAccessKey);

                object convertedValue;
                // Conversion has two stages: the wrapper argument becomes a plain object, then it
                // is mapped to a CCS value using the parameter type and size looked up for that
                // reference.
                _converter.ConvertToObject(value, out convertedValue);

                var typeAndSize = GetParameterTypeAndSize(defaultValueReferenceIdentifier, context);

                // The same variable is passed as both input and output, so on success it holds the
                // CCS form of the value.
                if (_parameterObjectValueConverter.ConvertRawEddValueToCcsValue(typeAndSize.Type,
                    (uint) typeAndSize.Size, convertedValue, out convertedValue))
                {
                    ddTemplateDefaults.Add(new DdTemplateDefault(defaultValueReferenceIdentifier, convertedValue));
                }
                
                
            }

            return ddTemplateDefaults;
        }

        /// <summary>
        /// Returns one reference for each index from 0 to count minus 1, for example features 0, 1
        /// and 2 when count is 3. The count comes from the caller and is not checked here.
        /// </summary>
        public IEnumerable<EddServiceReference> GetListElements(DdItemReferenceIdentifier listRid, uint count,
            CallHandleContext context)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            var listEleemntsHandle = GetBlockInstanceFromRefId(listRid);

            // The block instance handle is wrapped with the call context so that the wrapper's
            // item type for the list can be resolved.
            var appContext = new WrapperWorkspace((uint)listEleemntsHandle, context);

            var typeInformation = _wrapperInforResolver.ResolveEddWrapperItemType(appContext);


            var listElemenstsItemSpec = _itemSpecResolver.GetEddWrapperItemSpec(listRid);
            // Only the item attribute is requested, and its result is expected under the
            // DdItemReferenceIdentifier key.
            var attributeId = new[] {WrapperAttributeEnum.wrapperAttributeNameItem};
            IDictionary<AttributeNameEnum, object> items;
            GetAttributeByName(listElemenstsItemSpec, typeInformation, attributeId, context, out items);

            uint itemId;

            // A missing key stops the call with ValueNotFound before the wrapper is asked for any
            // element.
            if (!items.TryGetValue(AttributeNameEnum.DdItemReferenceIdentifier, out var itemIdObject))
            {
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ValueNotFound),
                    $"TypeDefinitionName not found for {listRid}");
            }

            // Convert.ToUInt32 throws if the stored value cannot be converted or falls outside the
            // uint range, for example a negative number.
            itemId = Convert.ToUInt32(itemIdObject);

            List<EddServiceReference> list = new List<EddServiceReference>();
            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            // The item id is resolved once before the loop, so the references differ by the
            // ListElement feature that carries each index.
            for (uint i = 0; i < count; i++)
            {
                EddWrapper.Interop.WrapperReference eddReference = default(EddWrapper.Interop.WrapperReference);
                // If the wrapper fails on any index, the whole call throws and no partial list is
                // returned.
                if (_eddWrapper.GetItemById(listEleemntsHandle, itemId, out eddReference, out errorStruct) != 0)
                {
                    throw new StatusException(
                        new EddWrapperStatus(new EddWrapperError(errorStruct.ercode,
                            _wrapperInforResolver.GetErrorType(errorStruct.erType))),
                        $"Error code and type returned from Edd Wrapper: {errorStruct.ercode}, {errorStruct.erType}");
                }

                var listElement = new Feature(FeatureType.ListElement,i,true);
                
                var eddServiceReference = BuildEddServiceReference(eddReference, listElement);

                list.Add(eddServiceReference);
            }

            return list;
        }

        /// <summary>
        /// Maps the attribute keyword to an item type and returns the first child whose resolved
        /// item type matches it. Returns null when no child matches.
        /// </summary>
        public EddServiceReference GetChildByAttributeKeyword(EddChildByAttributeKeywordSpecifier childSpecifier)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            if (childSpecifier == null)
            {
                throw new ArgumentNullException(nameof(childSpecifier));
            }

            var specifier = new EddChildrenSpecifier(childSpecifier.DdItemReferenceIdentifier, childSpecifier.Context);
            var parentChild = GetChildren(specifier);

            var targetItemType =
                _eddWrapperItemTypeResolver.GetItemTypeByAttributeKeyword(childSpecifier.AttributeKeyword);

            return parentChild.FirstOrDefault(c =>
                c.EddServiceReferenceIdentifier.ResolvedItemType ==
                targetItemType);
        }


        /// <summary>
        /// Compares names with an ordinal, case-sensitive test against the child's FeatureName
        /// value turned into a string. This method never returns null: an exception while reading
        /// or converting a name, and also the absence of any match, both end in a
        /// CastParameterTypeFailure StatusException.
        /// </summary>
        public EddServiceReference GetChildByName(EddChildByNameSpecifier childSpecifier)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion


            if (childSpecifier == null)
            {
                throw new ArgumentNullException(nameof(childSpecifier));
            }

            var parent = new EddChildrenSpecifier(childSpecifier.DdItemReferenceIdentifier, childSpecifier.Context);
            // The using block disposes the enumerator even when a match returns early or an
            // exception leaves the loop.
            using (var children = GetChildren(parent).GetEnumerator())
            {
                while (children.MoveNext())
                {
                    var child = children.Current;
                    try
                    {
                        var name = child.LookUpFeature(FeatureType.FeatureName);
                        // Convert.ToString turns a null feature value into an empty string, so
                        // such a child matches only an empty name.
                        if (string.CompareOrdinal(childSpecifier.Name, Convert.ToString(name.Value)) == 0)
                        {
                            return child; // Found
                        }
                    }
                    catch (Exception)
                    {
                        throw new StatusException( new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CastParameterTypeFailure),"GetChildByName");
                    }
                }
            }

            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CastParameterTypeFailure),"GetChildByName");
        }

        /// <summary>
        /// Unlike GetChildByName, this returns null when no child matches. It compares with Equals
        /// on the feature value, so a value that is not a string never equals the name.
        /// </summary>
        public EddServiceReference GetChildByRecordMemberName(EddChildByNameSpecifier childSpecifier)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            EddServiceReference childRef = null;

            var specifier = new EddChildrenSpecifier(childSpecifier.DdItemReferenceIdentifier, childSpecifier.Context);
            var children = GetChildren(specifier);
            // If GetChildren already returned an array, that array is used as is. Otherwise the
            // sequence is read into a new array once.
            var childReferences = children as EddServiceReference[];

            if (childReferences == null)
            {
                childReferences = children.ToArray();
            }

            for (int i = 0; i < childReferences.Length; i++)
            {
                childRef = childReferences[i];
                if (childRef.LookUpFeature(FeatureType.FeatureName).Value.Equals(childSpecifier.Name))
                {
                    return childRef;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true when the identifier's item has either the temporary-description class or
        /// the local class. The temporary-description check runs first and cuts the lookup short
        /// when it succeeds.
        /// </summary>
        public bool IsVariableLocal(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
            CallHandleContext context)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            if (
                IsThisClassDefined(idedValueItemReferenceIdentifier, context,
                    ClassEnum.eddwrapperAttributeClassTempDesc)) return true;

            if (IsThisClassDefined(idedValueItemReferenceIdentifier, context,
                ClassEnum.eddwrapperAttributeClassLocal))
                return true;

            return false;
        }
        
        /// <summary>
        /// Chooses a lookup by the kind of the parent reference, tested in order: value array
        /// elements, then list elements, then record members. Any other kind is treated as a
        /// referenced element, and if a reference fits more than one kind, the first test that
        /// matches decides.
        /// </summary>
        public EddServiceReference GetChildByIndex(EddChildByIndexSpecifier childByIndexSpecifier)
        {
            #region check disposed

            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            #endregion

            if (childByIndexSpecifier == null)
            {
                throw new ArgumentNullException(nameof(childByIndexSpecifier));
            }

            EddServiceReference childRef = null;
            if (_eddWrapperItemTypeResolver.IsValueArrayElements(childByIndexSpecifier.DdItemReferenceIdentifier))
            {
                childRef = GetValueArrayElement(childByIndexSpecifier);
            }
            else if (_eddWrapperItemTypeResolver.IsListElements(childByIndexSpecifier.DdItemReferenceIdentifier))
            {
                childRef = GetListElement(childByIndexSpecifier);
            }
            else if (_eddWrapperItemTypeResolver.IsRecordMembers(childByIndexSpecifier.DdItemReferenceIdentifier))
            {
                childRef = GetRecordMemberByIndex(childByIndexSpecifier);
            }
            else
            {
                childRef = GetReferencedElement(childByIndexSpecifier);
            }
            return childRef;
        }
    }
}
