/// <summary>
/// Contract that returns an IStateWriter for a string key.
/// </summary>
public interface IStateWriterLookup
{
    IStateWriter GetStateWriter(string key);
}
