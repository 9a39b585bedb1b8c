/*
 * Turns an EDD service reference inside a command request into a command data item. Constants
 * become integer items typed by their boxed value, and variable references become reference items.
 * BuildCommandDataItem dispatches on the reference's resolved item type to one of two private
 * builders. The variable builder reads flag, mask and width features and has the injected
 * enumerable resolver translate the flag. The identifier builder uses the injected parameter type
 * resolver to trim the reference's key.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.CommRequest
{
    public class CommandDataItemResolver : ICommandDataItemResolver
    {
        /// <summary>
        /// Decides which key element starts the part of a reference key that is kept for the data
        /// item identifier.
        /// </summary>
        private readonly IParameterTypeResolver _parameterTypeResolver;
        private readonly IRequestDefinitionEnumerableResolver _requestDefinitionEnumerableResolver;

        #region Construction

        /// <summary>
        /// Both dependencies are required, so a null one fails here rather than later inside
        /// BuildCommandReferenceDataItem or BuildCommandDataItemRefId.
        /// </summary>
        public CommandDataItemResolver(IParameterTypeResolver parameterTypeResolver,
            IRequestDefinitionEnumerableResolver requestDefinitionEnumerableResolver)
        {
            if (parameterTypeResolver == null)
            {
                throw new ArgumentNullException("parameterTypeResolver");
            }

            if (requestDefinitionEnumerableResolver == null)
            {
                throw new ArgumentNullException("requestDefinitionEnumerableResolver");
            }

            _parameterTypeResolver = parameterTypeResolver;
            _requestDefinitionEnumerableResolver = requestDefinitionEnumerableResolver;
        }

        #endregion
        /// <summary>
        /// Build Command Data Item
        /// </summary>
        /// <param name="reference">Reference</param>
        /// <returns>Command Data Item</returns>
        public CommandDataItem BuildCommandDataItem(EddServiceReference reference)
        {
            CommandDataItem retVal = null;

            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }

            // Only constants and variable references are accepted; any other type is reported as an
            // invalid operation.
            ItemTypeEnum refItemType = reference.EddServiceReferenceIdentifier.ResolvedItemType;
            switch (refItemType)
            {
                case ItemTypeEnum.Constant:
                    retVal = BuildCommandConstantDataItem(reference);
                    break;
                case ItemTypeEnum.Variable:
                    retVal = BuildCommandReferenceDataItem(reference);
                    break;
                default:
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.CONFIGURATION_INVALID_OPERATION),
                        string.Format("Unexpected command data item type {0} received", refItemType));
            }

            return retVal;
        }

        private CommandDataItem BuildCommandConstantDataItem(EddServiceReference reference)
        {
            CommandDataItem retVal;

            // For constants, the Value feature holds the constant value itself, and its boxed
            // runtime type decides which item kind is built.
            object value = reference.LookUpFeature(FeatureType.Value).Value;

            // Both signed widths produce a ConstantInteger and both unsigned widths a
            // ConstantUnsignedInteger, all narrowed to 32 bits with checked conversions.
            if (value is int)
            {
                retVal = new ConstantInteger(Convert.ToInt32(value));
            }
            else if (value is long)
            {
                // A long such as 5000000000 is outside the Int32 range, so Convert.ToInt32 throws
                // OverflowException instead of building an item.
                retVal = new ConstantInteger(Convert.ToInt32(value));
            }
            else if (value is uint)
            {
                retVal = new ConstantUnsignedInteger(Convert.ToUInt32(value));
            }
            else if (value is ulong)
            {
                // Likewise, a ulong above UInt32.MaxValue, such as 4294967296, makes
                // Convert.ToUInt32 throw OverflowException.
                retVal = new ConstantUnsignedInteger(Convert.ToUInt32(value));
            }
            else
            {
                // Any other boxed type, for example a double or a string, is reported as an
                // invalid data type.
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.CONFIGURATION_INVALID_DATA_TYPE),
                    string.Format("Unexpected command constant data item type {0} received", value.GetType()));
            }

            return retVal;
        }

        private CommandDataItem BuildCommandReferenceDataItem(EddServiceReference reference)
        {
            // Enum.ToObject accepts any integral boxed value and yields the matching wrapper flag,
            // even for numbers that name no member.
            object dataItemFlagFeatureVal = reference.LookUpFeature(FeatureType.CmdDataItemFlag).Value;
            var dataItemFlag = (WrapperDataItemFlagEnumerations)Enum.ToObject(typeof(WrapperDataItemFlagEnumerations), dataItemFlagFeatureVal);
            // The flag passes through int and back to the same enum, so the resolver receives the
            // numeric value read from the feature.
            ReferenceFlag fdiDataItemFlags = _requestDefinitionEnumerableResolver.ResolveDataItemFlag(
                (WrapperDataItemFlagEnumerations)Convert.ToInt32(dataItemFlag));

            // Mask and width use checked conversions: a negative mask or a width above 65535
            // throws OverflowException.
            var resultValue = Convert.ToUInt32(reference.LookUpFeature(FeatureType.CmdDataItemMask).Value);
            var maxResultLengthValue = Convert.ToUInt16(reference.LookUpFeature(FeatureType.CmdDataItemWidth).Value);

            return new ReferenceItem(this.BuildCommandDataItemRefId(reference.EddServiceReferenceIdentifier),
                                     fdiDataItemFlags,
                                     maxResultLengthValue,
                                     resultValue);
        }

        /// <summary>
        /// Builds the identifier from the suffix of the attribute access key that starts at the
        /// first element whose item type is a parameter type, and keeps the reference's resolved
        /// item type.
        /// </summary>
        private IdedValueItemReferenceIdentifier BuildCommandDataItemRefId(
            EddServiceReferenceIdentifier eddServiceReferenceIdentifier)
        {
            ItemTypeEnum itemType = eddServiceReferenceIdentifier.ResolvedItemType;
            var keyElements = new List<ReferenceIdentifierElement>();
            // in xmp files we have (Status,42,0,$Id) 
            // in ddl files we have (Status,42,$Id)
            bool isAttributeAccessKey = false;

            // Once the first parameter element is found, the flag stays true, so every later
            // element is kept whatever its type. For keys (A, P, B) where only P is a parameter
            // type, the result is (P, B). With no parameter element the key is empty.
            foreach (ReferenceIdentifierElement referenceIdentifier in eddServiceReferenceIdentifier.AttributeAccessKey.KeyElements)
            {
                if (isAttributeAccessKey)
                {
                    keyElements.Add(referenceIdentifier);
                }
                else
                {
                    isAttributeAccessKey = _parameterTypeResolver.IsParameterType(referenceIdentifier.ItemType);

                    if (isAttributeAccessKey)
                    {
                        keyElements.Add(referenceIdentifier);
                    }
                }
            }

            var compoundKey = new CompoundKey(keyElements);

            return new IdedValueItemReferenceIdentifier(itemType, compoundKey, compoundKey);
        }
    }
}
