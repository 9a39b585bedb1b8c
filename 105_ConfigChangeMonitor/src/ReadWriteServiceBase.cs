using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Base of the FF read/write service: the EDD service the parameters' types and sizes are looked up
/// in, the codec of each variable type, the codec of constant items, the action handler that runs
/// the variables' pre and post actions, and the logger.
/// </summary>
public abstract class ReadWriteServiceBase
{
    protected ReadWriteServiceBase(IEddService eddService,
        IIndexedValueAccessor floatCodec, IIndexedValueAccessor doubleCodec, IIndexedValueAccessor integerCodec,
        IIndexedValueAccessor booleanCodec, IIndexedValueAccessor unsignedCodec, IIndexedValueAccessor dateAndTimeCodec,
        IIndexedValueAccessor octetStringCodec, IIndexedValueAccessor indexCodec, IIndexedValueAccessor asciiCodec,
        IIndexedValueAccessor enumeratedCodec, IIndexedValueAccessor bitEnumeratedCodec, IIndexedValueAccessor timeOfDayCodec,
        IIndexedValueAccessor dateCodec, IIndexedValueAccessor durationCodec, IIndexedValueAccessor bitStringCodec,
        IIndexedValueAccessor visibleStringCodec, IIndexedValueAccessor packedAsciiCodec, IIndexedValueAccessor passwordCodec,
        IIndexedValueAccessor eucCodec, IIndexedValueAccessor timeValueCodec, IValueAccessor constantCodec,
        IActionHandler actionHandler, ILogger logger)
    {
        ParameterTypeSizeMapService = eddService;
        FieldMarshaller = new Dictionary<VariableTypeEnum, IIndexedValueAccessor>
        {
            { VariableTypeEnum.Float, floatCodec },
            { VariableTypeEnum.Double, doubleCodec },
            { VariableTypeEnum.Integer, integerCodec },
            { VariableTypeEnum.Boolean, booleanCodec },
            { VariableTypeEnum.UnsignedInteger, unsignedCodec },
            { VariableTypeEnum.DateTime, dateAndTimeCodec },
            { VariableTypeEnum.Octet, octetStringCodec },
            { VariableTypeEnum.Index, indexCodec },
            { VariableTypeEnum.Ascii, asciiCodec },
            { VariableTypeEnum.Enumerated, enumeratedCodec },
            { VariableTypeEnum.BitEnumerated, bitEnumeratedCodec },
            { VariableTypeEnum.Time, timeOfDayCodec },
            { VariableTypeEnum.Date, dateCodec },
            { VariableTypeEnum.Duration, durationCodec },
            { VariableTypeEnum.BitString, bitStringCodec },
            { VariableTypeEnum.Visible, visibleStringCodec },
            { VariableTypeEnum.PackedAscii, packedAsciiCodec },
            { VariableTypeEnum.Password, passwordCodec },
            { VariableTypeEnum.Euc, eucCodec },
            { VariableTypeEnum.TimeValue, timeValueCodec },
        };
        ConstantCodec = constantCodec;
        ActionHandler = actionHandler;
        Logger = logger;
    }

    /// <summary>
    /// Gets the EDD service the parameters' types and sizes are looked up in.
    /// </summary>
    protected IEddService ParameterTypeSizeMapService { get; private set; }

    /// <summary>
    /// Gets the codec of each variable type, by the type the EDD gives the parameter.
    /// </summary>
    protected IDictionary<VariableTypeEnum, IIndexedValueAccessor> FieldMarshaller { get; private set; }

    /// <summary>
    /// Gets the codec of constant items (one byte each).
    /// </summary>
    protected IValueAccessor ConstantCodec { get; private set; }

    /// <summary>
    /// Gets the action handler that runs the variables' pre and post read and write actions.
    /// </summary>
    protected IActionHandler ActionHandler { get; private set; }

    protected ILogger Logger { get; private set; }
}
