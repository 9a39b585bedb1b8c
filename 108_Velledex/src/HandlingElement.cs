/*
 * Wraps a value's ToString text in a Handling element and serves as its own converter under the
 * Handling key.
 */
using System.Xml.Linq;

public class HandlingElement : IXmlConverter, INamedProvider
{
    public XElement Convert(object value)
    {
        return new XElement("Handling") { Value = value.ToString() };
    }
    public string GetKey()
    {
        return "Handling";
    }
    public IXmlConverter GetConverter()
    {
        return this;
    }
}
