/// <summary>
/// Contract that exposes a string key together with an IXmlConverter.
/// </summary>
public interface INamedProvider
{
    string GetKey();
    IXmlConverter GetConverter();
}
