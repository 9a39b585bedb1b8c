/// <summary>
/// A reply item that is not a variable reference: the constant read from the reply in its place.
/// The data source keeps only the entries that carry a variable's value.
/// </summary>
public class ErrorResponseItem : ParsedResponseEntry
{
    public ErrorResponseItem(int value)
    {
        Value = value;
    }

    /// <summary>
    /// Gets the constant read from the reply.
    /// </summary>
    public int Value { get; private set; }
}
