/*
 * Wraps a value's ToString text in an Emphasis element and serves as its own converter under the
 * Emphasis key.
 */
using System.Xml.Linq;

public class EmphasisElement : IXmlConverter, INamedProvider
{
    public XElement Convert(object value)
    {
        return new XElement("Emphasis") { Value = value.ToString() };
    }

    public string GetKey()
    {
        return "Emphasis";
    }

    public IXmlConverter GetConverter()
    {
        return this;
    }
}
