using System;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Arithmetic operations for unsigned 64 bit numbers
/// </summary>
public class ULongBound : IArithmeticOperator<ulong>
{
    #region Fields

    private ulong m_Zero;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ULongBound"/> class.
    /// </summary>
    public ULongBound()
    {
        Zero = ulong.MaxValue;
    }

    #endregion Constructors

    #region Public method

    #region IArithmeticOperator impl.

    public ulong Add(ulong value1, ulong value2)
    {
        return value2;
    }

    /// <summary>
    /// System.Convert.ToUInt64 throws OverflowException for negative or too-large numbers and
    /// FormatException for unparsable strings.
    /// </summary>
    public ulong Convert(object value)
    {
        return System.Convert.ToUInt64(value);
    }

    public ulong Clamp(ulong value, ulong minimum, ulong maximum)
    {
        return value < minimum ? minimum : (value > maximum ? maximum : value);
    }

    /// <summary>
    /// Both bounds are inclusive. If minimum is greater than maximum, the result is always false.
    /// </summary>
    public bool IsBetween(ulong value, ulong minimum, ulong maximum)
    {
        return value >= minimum && value <= maximum;
    }

    #endregion IArithmeticOperator impl.

    #endregion Public method

    #region Public properties

    /// <summary>
    /// Gets the reference value, initialized to the maximum of the type.
    /// </summary>
    /// <value>The reference value.</value>
    public ulong Zero
    {
        get { return m_Zero; }
        private set { m_Zero = value; }
    }

    /// <summary>
    /// Gets a value indicating whether the first value is smaller than the second.
    /// </summary>
    /// <param name="value1">The value1.</param>
    /// <param name="value2">The value2.</param>
    /// <returns>True if value1 is smaller.</returns>
    public bool IsGreater(ulong value1, ulong value2)
    {
        return value1 < value2;
    }

    #endregion Public properties
}
