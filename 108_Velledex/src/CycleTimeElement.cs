/*
 * Wraps a value's ToString text in a CycleTime element and serves as its own converter under the
 * CycleTime key.
 */
using System.Xml.Linq;

public class CycleTimeElement : IXmlConverter, INamedProvider
{
    public XElement Convert(object value)
    {
        return new XElement("CycleTime") { Value = value.ToString() };
    }
    public string GetKey()
    {
        return "CycleTime";
    }
    public IXmlConverter GetConverter()
    {
        return this;
    }
}
