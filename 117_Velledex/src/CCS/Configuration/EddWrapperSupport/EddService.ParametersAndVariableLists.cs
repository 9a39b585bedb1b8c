/*
 * Reads parameter and variable-list data for a block from the native EDD wrapper and turns it into
 * EddServiceReference objects. Each public method first checks the disposed flag. The
 * wrapper-backed methods then resolve the block instance from a reference identifier and the
 * language name from the call context, call the wrapper, and turn a nonzero return into a
 * StatusException carrying the wrapper's error code and mapped error type. Wrapper lists are
 * walked by index in BuildEddServiceReferences, which pairs each child's reference identifier with
 * its feature set. Lookups by item id or by name scan the sequence returned by GetParameterSet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using EddWrapper;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Returns the critical parameters of the block named by the specifier's parent identifier.
        /// Only references whose resolved item type is Variable are kept. Any other type is logged
        /// as a warning under the General and ConfigurationManager categories and dropped, so the
        /// result can be shorter than the wrapper's list, or empty.
        /// </summary>
        public IEnumerable<EddServiceReference> GetCriticalParameters(
            GetCriticalParametersSpecifier critSpecifier, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            WrapperReferenceList wrapperReferenceList;
            var err = new EddWrapperErrorStruct();
            var blockInstance = GetBlockInstanceFromRefId(critSpecifier.ParentReferenceIdentifier);
            var language = ResolveLanguageName(context.Context.LanguageName);
            // Every nonzero return counts as failure. The struct filled by the wrapper supplies
            // the numeric code, and its raw type is mapped through _wrapperInforResolver before
            // both go into the exception.
            if (_eddWrapper.GetCriticalParameterSet(blockInstance, language, out wrapperReferenceList, out err) != 0)
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(err.ercode, _wrapperInforResolver.GetErrorType(err.erType))),
                    string.Format("Error code and type returned from Edd Wrapper: {0}, {1}", err.ercode, err.erType));

            // A null wrapper list comes back as an empty list, so the filtering loop then simply
            // does nothing.
            var critPrams = BuildEddServiceReferences(wrapperReferenceList);
            var validCritParams = new List<EddServiceReference>();
            foreach (var esRef in critPrams)
            {
                if (esRef.EddServiceReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Variable)
                    validCritParams.Add(esRef);
                else
                {
                    var logEntry = new LogEntry(
                            string.Format("Invalid Critical Parameters received with type {0} from Edd Wrapper",
                                esRef.EddServiceReferenceIdentifier.ResolvedItemType),
                        new List<string> { "General", "ConfigurationManager" },
                        null,
                        TraceEventType.Warning);

                    _logger.Log(logEntry);
                }
            }
            return validCritParams;
        }

        /// <summary>
        /// Unlike the critical-parameter call, this one passes the call handle to the wrapper and
        /// applies no item-type filtering to what comes back.
        /// </summary>
        public IEnumerable<EddServiceReference> GetVariableListSet(IdedItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            WrapperReferenceList wrapperReferenceList;
            var err = new EddWrapperErrorStruct();
           
            var blockInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            var language = ResolveLanguageName(context.Context.LanguageName);
            var result = _eddWrapper.GetVariableListSet(blockInstance, language,
                context.CallHandle, out wrapperReferenceList, out err);
            if (result != 0)
            {
                // These two specific return codes give an empty result instead of an exception;
                // any other nonzero code throws with the wrapper's error details.
                if (result == -1606 || result == -1708)
                    return new List<EddServiceReference>();
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(err.ercode, _wrapperInforResolver.GetErrorType(err.erType))),
                    string.Format("Error code and type returned from Edd Wrapper: {0}, {1}", err.ercode, err.erType));
            }
            // ToList copies the built references into a new list, so callers never hold the
            // builder's own collection.
            return BuildEddServiceReferences(wrapperReferenceList).ToList();
        }

        /// <summary>
        /// Asks the wrapper for one variable list, identified by the item id in the last element of
        /// the identifier's attribute access key. For example, a key whose elements end in item id
        /// 42 requests list 42. Last() throws if the key has no elements.
        /// </summary>
        public IEnumerable<EddServiceReference> GetVariableListById(IdedNonValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            WrapperReferenceList wrapperReferenceList;
            var err = new EddWrapperErrorStruct();

            var blockInstance = GetBlockInstanceFromRefId(referenceIdentifier);
            var itemId = referenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId;
            var language = ResolveLanguageName(context.Context.LanguageName);
            var result = _eddWrapper.GetVariableListById(blockInstance, language, context.CallHandle,
                itemId, out wrapperReferenceList, out err);
            if (result != 0)
            {
                // Handled the same way as in GetVariableListSet: these two codes mean an empty
                // result, and other failures throw.
                if (result == -1606 || result == -1708)
                    return new List<EddServiceReference>();
                throw new StatusException(
                    new EddWrapperStatus(new EddWrapperError(err.ercode, _wrapperInforResolver.GetErrorType(err.erType))),
                    string.Format("Error code and type returned from Edd Wrapper: {0}, {1}", err.ercode, err.erType));
            }
            return BuildEddServiceReferences(wrapperReferenceList).ToList();
        }


        /// <summary>
        /// Scans the parent's parameter set for the first reference whose last key element carries
        /// itemId. The using block disposes the enumerator even when the loop breaks early. A miss
        /// throws a StatusException with UnknownDeviceVariable, unlike GetParameterByName, which
        /// returns null.
        /// </summary>
        public EddServiceReference GetParameterById(ReferenceIdentifier parentReferenceIdentifier,
            uint itemId, CallHandleContext context)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var found = false;
            EddServiceReference matchedRef = null;
            using (var eddSerRefs = GetParameterSet(parentReferenceIdentifier, context).GetEnumerator())
            {
                while (eddSerRefs.MoveNext())
                {
                    var currentRef = eddSerRefs.Current;
                    if (currentRef.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId == itemId)
                    {
                        matchedRef = currentRef;
                        found = true;
                        break;
                    }
                }
            }

            // The found flag, rather than a null check on matchedRef, decides the miss. A matched
            // reference therefore passes even if the sequence yielded a null element before it.
            if (!found)
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnknownDeviceVariable),
                    string.Format("No matching edd service reference for the given item id: {0}",
                        itemId));

            return matchedRef;
        }

        /// <summary>
        /// Returns the first parameter whose SymbolName feature value equals the requested name, or
        /// null through FirstOrDefault when none matches. The parent identifier and call context
        /// both come from the specifier.
        /// </summary>
        public EddServiceReference GetParameterByName(EddParameterByNameSpecifier parameterByNameSpecifier)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            return
                GetParameterSet(parameterByNameSpecifier.ParentReferenceIdentifier,
                    parameterByNameSpecifier.Context)
                    .FirstOrDefault(
                        eddServiceReference =>
                        eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.Equals(
                            parameterByNameSpecifier.ParameterName));
        }


        /// <summary>
        /// Walks the wrapper list by index from 0 to GetChildCount() - 1 and builds one reference
        /// per child, keeping wrapper order. A null list yields an empty list rather than an
        /// exception.
        /// </summary>
        private IEnumerable<EddServiceReference> BuildEddServiceReferences(WrapperReferenceList wrapperReferenceList)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            if (wrapperReferenceList == null)
                return new List<EddServiceReference>();

            IList<EddServiceReference> eddServiceReferences = new List<EddServiceReference>();
            EddWrapper.Interop.WrapperReference wReference;
            var count = wrapperReferenceList.GetChildCount();
            for (uint i = 0; i < count; i++)
            {
                // The out variable is overwritten on each pass. Each child is turned into a
                // reference before the next call replaces it.
                wrapperReferenceList.GetChildReference(i, out wReference);
                var eddServiceReference = BuildEddServiceReference(wReference);
                eddServiceReferences.Add(eddServiceReference);
            }
            return eddServiceReferences;
        }

        /// <summary>
        /// Builds a reference as the single-argument overload does, but first adds one extra
        /// feature to the feature set under that feature's own FeatureType. additionalFeature is
        /// dereferenced, so it must not be null.
        /// </summary>
        private EddServiceReference BuildEddServiceReference(EddWrapper.Interop.WrapperReference wrapperReference, IFeature additionalFeature)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var referenceIdentifier = BuildReferenceIdentifier(wrapperReference);
            var features = BuildFeatures(wrapperReference);
            features.Add(additionalFeature.FeatureType, additionalFeature);
            return new EddServiceReference(referenceIdentifier, features);
        }

        private EddServiceReference BuildEddServiceReference(EddWrapper.Interop.WrapperReference wrapperReference)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            var referenceIdentifier = BuildReferenceIdentifier(wrapperReference);
            var features = BuildFeatures(wrapperReference);
            return new EddServiceReference(referenceIdentifier, features);
        }


        /// <summary>
        /// Uses the same index walk as BuildEddServiceReferences but produces only identifiers,
        /// with no features. It has no null check, so a null list fails at GetChildCount.
        /// </summary>
        private IEnumerable<EddServiceReferenceIdentifier> BuildReferenceIdentifiers(
            WrapperReferenceList wrapperReferenceList)
        {
            if (_bDisposed)
                throw new ObjectDisposedException("EddService has been disposed");

            IList<EddServiceReferenceIdentifier> referenceIdentifiers = new List<EddServiceReferenceIdentifier>();
            EddWrapper.Interop.WrapperReference wReference;
            var count = wrapperReferenceList.GetChildCount();
            for (uint i = 0; i < count; i++)
            {
                wrapperReferenceList.GetChildReference(i, out wReference);
                var referenceIdentifier = BuildReferenceIdentifier(wReference);
                referenceIdentifiers.Add(referenceIdentifier);
            }
            return referenceIdentifiers;
        }
    }
}
