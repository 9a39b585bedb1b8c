/// <summary>
/// The kind of a result.
/// </summary>
public enum ResultKind
{
    /// <summary>
    /// Explicit values keep the numbering stable when stored or exchanged.
    /// </summary>
    Success = 0,
    Failure = 1,
    Pending = 2
}
