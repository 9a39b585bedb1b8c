using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Protocol.Hart
{
    /// <summary>
    /// Base of the HART command handler: the EDD service the command items are looked up in, the
    /// codec of each variable type, the codec of constant items, the action handler that runs the
    /// variables' pre and post actions, and the logger.
    /// </summary>
    public abstract class HartCommandProcessor
    {
        /// <summary>
        /// The codec of each variable type, by the type the EDD gives the item.
        /// </summary>
        protected readonly Dictionary<VariableTypeEnum, IIndexedValueAccessor> assemblers;

        /// <summary>
        /// The codec of the constant items of a command (one byte each).
        /// </summary>
        protected readonly IValueAccessor constantCodec;

        /// <summary>
        /// Runs the variables' pre and post read and write actions.
        /// </summary>
        protected readonly IActionHandler actionExecutor;

        private readonly ILogger logger;

        protected HartCommandProcessor(IEddService eddService,
            IIndexedValueAccessor floatCodec, IIndexedValueAccessor doubleCodec, IIndexedValueAccessor integerCodec,
            IIndexedValueAccessor unsignedCodec, IIndexedValueAccessor octetCodec, IIndexedValueAccessor indexCodec,
            IIndexedValueAccessor packedAsciiCodec, IIndexedValueAccessor enumeratedCodec, IIndexedValueAccessor asciiCodec,
            IIndexedValueAccessor bitEnumeratedCodec, IIndexedValueAccessor dateCodec, IIndexedValueAccessor dateTimeCodec,
            IIndexedValueAccessor timeCodec, IIndexedValueAccessor bitCodec, IIndexedValueAccessor durationCodec,
            IIndexedValueAccessor passwordCodec, IIndexedValueAccessor bitStringCodec, IIndexedValueAccessor booleanCodec,
            IIndexedValueAccessor visibleCodec, IIndexedValueAccessor timeValueCodec, IValueAccessor constantCodec,
            IActionHandler actionHandler, ILogger logger)
        {
            ConfigurationProvider = eddService;
            assemblers = new Dictionary<VariableTypeEnum, IIndexedValueAccessor>
            {
                { VariableTypeEnum.Float, floatCodec },
                { VariableTypeEnum.Double, doubleCodec },
                { VariableTypeEnum.Integer, integerCodec },
                { VariableTypeEnum.UnsignedInteger, unsignedCodec },
                { VariableTypeEnum.Octet, octetCodec },
                { VariableTypeEnum.Index, indexCodec },
                { VariableTypeEnum.PackedAscii, packedAsciiCodec },
                { VariableTypeEnum.Enumerated, enumeratedCodec },
                { VariableTypeEnum.Ascii, asciiCodec },
                { VariableTypeEnum.BitEnumerated, bitEnumeratedCodec },
                { VariableTypeEnum.Date, dateCodec },
                { VariableTypeEnum.DateTime, dateTimeCodec },
                { VariableTypeEnum.Time, timeCodec },
                { VariableTypeEnum.Bit, bitCodec },
                { VariableTypeEnum.Duration, durationCodec },
                { VariableTypeEnum.Password, passwordCodec },
                { VariableTypeEnum.BitString, bitStringCodec },
                { VariableTypeEnum.Boolean, booleanCodec },
                { VariableTypeEnum.Visible, visibleCodec },
                { VariableTypeEnum.TimeValue, timeValueCodec },
            };
            this.constantCodec = constantCodec;
            actionExecutor = actionHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the EDD service the command items' types, sizes and response codes are looked up in.
        /// </summary>
        protected IEddService ConfigurationProvider { get; private set; }

        protected ILogger GetLogger()
        {
            return logger;
        }
    }
}
