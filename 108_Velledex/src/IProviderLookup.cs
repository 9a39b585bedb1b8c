/// <summary>
/// Try-pattern lookup from a string key to an IXmlConverter; the bool tells whether one was found.
/// </summary>
public interface IProviderLookup
{
    bool TryGetProvider(string key, out IXmlConverter converter);
}
