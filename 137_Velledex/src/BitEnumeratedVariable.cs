using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
///     Implementation of <see cref="IBitEnumeratedVariable"/>.
/// </summary>
public class BitEnumeratedVariable : WorkspaceValueItem, IBitEnumeratedVariable
{
    // Persisted bit enum value.
    private uint _bitEnumValue;

    /// <summary>
    /// Used only for the warning about undefined bit masks.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Decides whether UpdateBitValue reads the device value before merging.
    /// </summary>
    private readonly IBitEnumValueModificationRule _bitEnumValueModificationRule;

    /// <summary>
    /// Supplies the value used when the device read fails and no modification has been made yet.
    /// </summary>
    private readonly IDefaultValueResolver _defaultValueResolver;


    #region construction
    /// <summary>
    ///     Initialize with core values.
    /// </summary>
    /// <param name="referencedDataItemId">Data item Identity.</param>
    /// <param name="keyElements">Key elements.<c>new List(<see cref="ReferenceIdentifierElement"/></c>Contains bit index and dac data item reference.</param>
    /// <param name="bitEnumValueModificationRule">Rule deciding whether input values are merged with the current value.</param>
    /// <param name="logger">Hart Diagnostics ILogger</param>
    /// <param name="deviceServices">Device Services Interface</param>
    /// <param name="defaultValueResolver">Default value resolver</param>
    public BitEnumeratedVariable 
            (uint referencedDataItemId, 
            List<ReferenceIdentifierElement> keyElements, 
            IBitEnumValueModificationRule bitEnumValueModificationRule,
            ILogger logger,
            IConfigurationSettings deviceServices,
            IDefaultValueResolver defaultValueResolver)

        : base (referencedDataItemId, keyElements, deviceServices)
    {
        _logger = logger;
        _bitEnumValueModificationRule = bitEnumValueModificationRule;
        _defaultValueResolver = defaultValueResolver;
    }
    #endregion


    #region IDataItem
    public override IDataItem Create
        (
        SystemId systemId,
        List<ReferenceIdentifierElement> startingKeyElements,
        IEddService eddService,
        CallHandleContext context
        )
    {
        // Only one key element (the variable itself) or two (the variable plus one of its bits)
        // are accepted. Any other count is an invalid parameter.
        switch (startingKeyElements.Count)
        {
            case 2:
                ValidateItemType (ItemTypeEnum.Variable, startingKeyElements[0].ItemType);
                ValidateItemId (ItemId, startingKeyElements[0].ItemId);
                // With two elements the second must address a bit, not another variable.
                ValidateItemType (ItemTypeEnum.Bit, startingKeyElements[1].ItemType);
                break;
            case 1:
                ValidateItemType (ItemTypeEnum.Variable, startingKeyElements[0].ItemType);
                ValidateItemId (ItemId, startingKeyElements[0].ItemId);
                break;
            default:
                {
                    throw new StatusException
                    (
                        new ConfigurationStatus (StatusCodes.ConfigurationStatusCode.InvalidInputParameter),
                        "KeyElements' contents"
                    );
                }
        }

        // No new item is built. The same instance is returned once the keys match it.
        return this;
    }
    #endregion


    #region Modifying input values - used at build time
    /// <summary>
    ///     Modify the value of the Bit Enumerated Variable, or of a single bit of it.
    /// </summary>
    /// <param name="systemId">System on which the variable is defined.</param>
    /// <param name="dataSource">Reference identifier resolver. Resolves reference identifier to actual data item.</param>
    /// <param name="eddService">Device context to resolve EDDL context.</param>
    /// <param name="referenceIdentifier">Reference identifier for the Bit Enumerated Variable or one of its bits.</param>
    /// <param name="inputValue">Data to modify with. For a single bit the value is 0 or 1.</param>
    /// <param name="context">support context for the operation.</param>
    protected override void SetValueCore
        (
        SystemId systemId,
        IDataSource dataSource,
        IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object inputValue,
        CallHandleContext context
        )
    {
        AssertTypeOneOf
        (
            new List<Type>
            {
                typeof (uint), typeof (int), typeof (byte), typeof (ushort), typeof (ulong), typeof(long)
            },
            inputValue.GetType()
        );

        // Convert.ToUInt32 throws an OverflowException for negative values and for values above
        // uint.MaxValue, so long, int and ulong inputs must lie in the uint range.
        var inputBitEnumValue = Convert.ToUInt32 (inputValue);

        if (((DdItemReferenceIdentifier) referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
        {
            // The mask of the addressed bit is the ItemId of the last key element.
            var bitMaskValue = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId;

            // An unknown mask only causes a warning. The bit is still set or cleared below.
            if (!GetValidBitEnumValues (eddService, context).Contains (bitMaskValue))
            {
                var logEntry = new LogEntry
                (
                    string.Format ("Bit with mask {0} not defined in DD", bitMaskValue),
                    new List<string> { "General", "DataStorage" },
                    TraceEventType.Warning
                );
                _logger.Log (logEntry);
            }

            var fullRefId = referenceIdentifier.ToFullReferenceIdentifier();

            // Only the first modification reads the device value. Later calls set or clear bits on
            // the value already kept here, so several bit changes add up.
            var bitEnumValue = _bitEnumValue;
            if (!IsModified)
            {
                // Read current value from device, the bit is set or cleared on top of it.
                try
                {
                    bitEnumValue = GetBitEnumeratedValue (systemId, dataSource, fullRefId, context);
                }
                catch (Exception)
                {
                    // Assuming at build time datasource is expected to fail
                    // This is same as Unknown reference identifier
                    var defaultValue = _defaultValueResolver.GetDefaultValue (fullRefId, context);
                    // With no default value the read failure is not hidden. The original exception
                    // is rethrown.
                    if (defaultValue == null)
                    {
                        throw;
                    }
                    // The default value takes the place of the device value, and the bit is
                    // applied on top of it.
                    bitEnumValue = Convert.ToUInt32 (defaultValue.Data);
                }
            }

            if (inputBitEnumValue == 0)
            {
                // Inverting the mask clears every bit in it. Bits outside the mask keep their
                // value.
                bitEnumValue &= ~bitMaskValue;
            }
            else if (inputBitEnumValue == 1)
            {
                bitEnumValue |= bitMaskValue;
            }
            else
            {
                // A single bit takes only 0 or 1. Any other value is rejected and leaves the kept
                // value as it was.
                throw new StatusException
                (
                    new ConfigurationStatus (StatusCodes.ConfigurationStatusCode.InvalidInputValue),
                    $"Input value for a bit is {inputBitEnumValue} "
                );
            }

            // Here bitEnumValue, already holding the set or cleared bit, is the input of the
            // merge. If the rule asks for a device read, that read has no default-value fallback,
            // so a failing data source throws from this call.
            _bitEnumValue = UpdateBitValue (bitEnumValue, systemId, dataSource, eddService, fullRefId, context);
        }
        else
        {
            _bitEnumValue = UpdateBitValue (inputBitEnumValue, systemId, dataSource, eddService, referenceIdentifier, context);
        }

        // Setting this makes later calls skip the device read and work on _bitEnumValue.
        IsModified = true;
    }
    #endregion


    #region Modifying input values - used at runtime
    /// <summary>
    ///     Modify bit value of Bit Enumerated Variable with display value.
    /// </summary>
    /// <param name="systemId">System on which the variable is defined.</param>
    /// <param name="dataSource">Reference identifier resolver. Resolves reference identifier to actual data item.</param>
    /// <param name="eddService">Device context to resolve EDDL context.</param>
    /// <param name="referenceIdentifier">Reference identifier for the Bit Enumerated Variable.</param>
    /// <param name="inputValue">Data to modify with. Value would be bit enumerated input.</param>
    /// <param name="context">support context for the operation.</param>
    protected override void ForceSetValueCore
        (
        SystemId systemId,
        IDataSource dataSource,
        IEddService eddService,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        object inputValue,
        CallHandleContext context
        )
    {
        // Unlike SetValueCore, this list has no long, so a long input fails the type check here.
        AssertTypeOneOf
        (
            new List<Type>
            {
                typeof (uint), typeof (int), typeof (byte), typeof (ushort), typeof (ulong)
            },
            inputValue.GetType()
        );
        
        var inputBitEnumValue = Convert.ToUInt32 (inputValue);

        if (((DdItemReferenceIdentifier) referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit)
        {
            var fullRefId = referenceIdentifier.ToFullReferenceIdentifier();

            if (!IsModified)
            {
                // Read current value from device and set/clear the bit depending on input enum value
                try
                {
                    _bitEnumValue = GetBitEnumeratedValue (systemId, dataSource, fullRefId, context);
                }
                catch (Exception)
                {
                    // At runtime source should succeed in case of Local BE Reference Identifier,
                    // but if datasource fails then it is this same as unknown reference identifier
                    var defaultValue = _defaultValueResolver.GetDefaultValue (fullRefId, context);
                    if (defaultValue == null)
                    {
                        throw;
                    }
                    _bitEnumValue = Convert.ToUInt32 (defaultValue.Data);
                }
            }

            // At runtime the mask is not checked against the DD and no merge with the device value
            // follows.
            var bitMaskValue = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId;

            if (inputBitEnumValue == 0)
            {
                _bitEnumValue &= ~bitMaskValue;
            }
            else if (inputBitEnumValue == 1)
            {
                _bitEnumValue |= bitMaskValue;
            }
            else
            {
                throw new StatusException
                (
                    new ConfigurationStatus (StatusCodes.ConfigurationStatusCode.InvalidInputValue),
                    $"Input value for bit is {inputBitEnumValue} "
                );
            }
        }
        else
        {
            // The whole value is stored as given, including bits the DD does not define.
            _bitEnumValue = inputBitEnumValue;
        }

        IsModified = true;
    }


    #region Private helper functions for modifying input data

    /// <summary>
    ///     Read the current value of the bit enumerated variable from the data source.
    /// </summary>
    /// <param name="systemId">System on which the variable is defined.</param>
    /// <param name="dataSource">Data source to read from.</param>
    /// <param name="referenceIdentifier">Reference identifier of the variable.</param>
    /// <param name="context">support context for the operation.</param>
    /// <returns>Current value of the variable.</returns>
    private uint GetBitEnumeratedValue 
        (
            SystemId                    systemId,
            IDataSource                 dataSource,
            IdedValueItemReferenceIdentifier          referenceIdentifier,
            CallHandleContext           context
        )
    {
        var getDataValue    = new GetSourceValueSpecifier(systemId, referenceIdentifier, ConfigurationSettings.DefaultParameterReadPriority, context, true);
        // EndGetSourceValue is called right after the begin call, so the read blocks until it
        // finishes. The empty callback and the state tuple are not used in this method.
        var asyncResult     = dataSource.BeginGetSourceValue(getDataValue, context, result => { }, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getDataValue, null));
        var returnValue     = dataSource.EndGetSourceValue(asyncResult);

        if (returnValue.Status.IsSuccessful == true)
        {
            var sourceValue = returnValue.Value;
            if (sourceValue.Quality.IsError == false)
            {
                return Convert.ToUInt32(sourceValue.Data);
            }
            else
            {
                // The as-cast gives null when the additional information is not a Status. Null is
                // then passed on in the configuration status.
                Status additionalInformation = sourceValue.Quality.AdditionalInformation as Status;
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.FailedToGetSourceValue, additionalInformation), "Unable to Modify Value - failed to get source value to verify the modification to a bit enumerated variable.");
            }
        }
        else
        {
            // A failed request and an error quality both end in a StatusException, which the
            // callers above catch to fall back to the default value.
            throw new StatusException(returnValue.Status,"Unable to Modify Value - failed to get source valueto verify the modification to a bit enumerated variable.");
        }
    }

    /// <summary>
    ///     Return a list of valid bit enumerated values defined by definition device description.
    /// </summary>
    /// <param name="eddService">EDD service to be used to connect to server.</param>
    /// <param name="context">support context for the operation.</param>
    private List<uint> GetValidBitEnumValues (IEddService eddService, CallHandleContext context)
    {
        // The valid masks are the BitEnumerationInfo values of all bit enumeration references
        // under this variable's ItemId. The DD is queried on every call.
        var eddResolvedFeatureRef = new List<EddServiceReference>(GetChildReferences(eddService, ItemTypeEnum.Variable, ItemTypeEnum.BitEnumerations, ItemId, context));

        return eddResolvedFeatureRef.Select (f => f.LookUpFeature (FeatureType.Value))
            .Select (f => Convert.ToUInt32 (f.Value)).Select (v => v).ToList();
    }

    /// <summary>
    /// Merges the input value with the current value: bits defined in the DD are taken from the input value,
    /// all other bits from the current value. The current value is read from the data source only when the
    /// modification rule asks for it, otherwise the input value is used as it is.
    /// </summary>
    /// <param name="inputValue">Input value</param>
    /// <param name="systemId">System on which the variable is defined.</param>
    /// <param name="dataSource">Datasource</param>
    /// <param name="eddService">EDD service</param>
    /// <param name="referenceIdentifier">Reference Id</param>
    /// <param name="context">support context for the operation.</param>
    /// <returns>Merged value.</returns>
    private uint UpdateBitValue 
        (
            uint                        inputValue, 
            SystemId                    systemId,
            IDataSource                 dataSource,             
            IEddService                 eddService,
            IdedValueItemReferenceIdentifier          referenceIdentifier,
            CallHandleContext           context
        )
    {
        // Bits the DD defines are forced to 1 in the current value, so the AND takes them from the
        // input. All other bits are forced to 1 in the input, so the AND takes them from the
        // current value. Example: DD masks 0x1 and 0x4, input 0x1, current 0xA. That gives current
        // 0xF, input 0xFFFFFFFB and result 0xB. Bits 0 and 2 come from the input and bits 1 and 3
        // from the current value. When the rule does not ask for a device read, current equals
        // input and the input is returned unchanged.
        var currentBitEnumValue = _bitEnumValueModificationRule.ShouldTryModifyingInputValue
            ? GetBitEnumeratedValue(systemId, dataSource, referenceIdentifier, context)  // returns a value for unsigned int32.
            : inputValue;
        var maskValues          = GetValidBitEnumValues(eddService, context);
        var maskValue           = 1u;
        var bitIndex            = 0u;

        // The loop visits all 32 bits of a uint, with masks from 0x1 to 0x80000000. The shift
        // after the last bit wraps to 0, but the loop has ended by then.
        while (bitIndex < 32)
        {
            // Contains only ever sees single-bit masks, so a DD value that sets several bits never
            // counts as defined here. Its bits are then kept from the current value.
            if (maskValues.Contains(maskValue))
            {
                currentBitEnumValue |= maskValue;
            }
            else
            {
                inputValue |= maskValue;
            }

            maskValue <<= 1;
            bitIndex += 1;
        }

        return inputValue & currentBitEnumValue;
    }
    #endregion
    #endregion
    #region overriding IDataItem virtual methods

    public override List<KeyedValue> BuildModifiedKeyedValues()
    {
        return base.GetValueList();
    }

    #endregion

    protected override object GetValueCore(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Returns the kept value whether the reference addresses the variable or one of its bits.
        return _bitEnumValue;
    }
}
