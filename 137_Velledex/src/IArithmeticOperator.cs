/// <summary>
/// The arithmetic the default value resolver needs on values of one numeric type, to find a value
/// within the ranges an item allows.
/// </summary>
/// <typeparam name="T">The numeric type.</typeparam>
public interface IArithmeticOperator<T>
{
    /// <summary>Gets the starting value of the search for the best candidate.</summary>
    T Zero { get; }

    /// <summary>Combines two values into the measure candidates are compared by.</summary>
    T Add(T value1, T value2);

    /// <summary>Converts a value as the EDD service or the cache holds it.</summary>
    T Convert(object value);

    /// <summary>Brings a value into the range given by the two bounds.</summary>
    T Clamp(T value, T minimum, T maximum);

    /// <summary>Whether the value lies within the two bounds.</summary>
    bool IsBetween(T value, T minimum, T maximum);

    /// <summary>Whether the first measure beats the second.</summary>
    bool IsGreater(T value1, T value2);
}
