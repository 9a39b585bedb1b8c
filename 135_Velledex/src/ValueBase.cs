/// <seealso cref="IntegerHolder" />
/// <seealso cref="QualifiedValue" />
abstract public class ValueBase
{
}

/// <seealso cref="ValueBase" />
public class IntegerHolder : ValueBase
{
    /// <summary>
    /// Holds a plain integer; the constructor parameter is named resultCode.
    /// </summary>
    private int number;

    /// <summary>
    /// Gets the number.
    /// </summary>
    /// <returns>
    /// The number.
    /// </returns>
    public int GetNumber()
    {
        return this.number;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntegerHolder"/> class.
    /// </summary>
    /// <param name="resultCode">The number.</param>
    public IntegerHolder(int resultCode)
    {
        this.number = resultCode;
    }
}
