using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Velledex.CCS.Common.Data.Command
{
    /// <summary>
    /// The base object for all types of data contained within the command structure.
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public abstract class CommandDataItem
    {
        /// <summary>
        /// Constructor for <see cref="CommandDataItem"/>
        /// </summary>
        protected CommandDataItem()
        {
        }
    }

    /// <summary>
    /// A command data item which encapsulates a constant signed integer
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class ConstantInteger : CommandDataItem
    {
        int value;

        /// <summary>
        /// The value of the constant.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                // "this." is needed because the setter's implicit parameter is also called value.
                // Without it, the assignment would set the parameter to itself.
                this.value = value;
            }
        }

        /// <summary>
        /// Constructor with default value of 0
        /// </summary>
        public ConstantInteger()
        {
            // Sets 0 explicitly although 0 is already the field default, matching the other
            // constructor's use of the setter.
            Value = 0;
        }

        /// <summary>
        /// Constructor with specified value.
        /// </summary>
        /// <param name="value">the value of the constant</param>
        public ConstantInteger(int value)
        {
            Value = value;
        }

    }

    /// <summary>
    /// A command data item which encapsulates a constant unsigned integer
    /// </summary>
    [PublicAPI]
    [ExcludeFromCodeCoverage]
    public class ConstantUnsignedInteger : CommandDataItem
    {
        uint value;

        /// <summary>
        /// The value of the constant
        /// </summary>
        public uint Value
        {
            get { return value; }
            set
            {
                // "this." is needed for the same reason as in ConstantInteger: the setter's
                // parameter shadows the field.
                this.value = value;
            }
        }

        /// <summary>
        /// Constructor with default value of 0
        /// </summary>
        public ConstantUnsignedInteger()
        {
            Value = 0;
        }

        /// <summary>
        /// Constructor with specified value.
        /// </summary>
        /// <param name="value">the value of the unsigned integer constant</param>
        public ConstantUnsignedInteger(uint value)
        {
            // Range is 0 to 4294967295, unlike the signed ConstantInteger.
            Value = value;
        }
    }
}
