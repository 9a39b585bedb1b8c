using System;

/// <summary>
/// This class defines event arguments that carry a single value.
/// </summary>
public class ValueEventArgs<T> : EventArgs
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="value">Value carried by the event</param>
    public ValueEventArgs(T value)
    {
        // Value is fixed at construction; the readonly field cannot be reassigned.
        this.value = value;
    }

    // Properties

    public T GetValue()
    {
        return value;
    }

    // Fields

    private readonly T value;
}
