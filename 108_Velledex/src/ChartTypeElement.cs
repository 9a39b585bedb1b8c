/*
 * Wraps a value's ToString text in a ChartType element and serves as its own converter under the
 * ChartType key.
 */
using System.Xml.Linq;

public class ChartTypeElement : IXmlConverter, INamedProvider
{
    public XElement Convert(object value)
    {
        return new XElement("ChartType") { Value = value.ToString() };
    }
    public string GetKey()
    {
        return "ChartType";
    }
    public IXmlConverter GetConverter()
    {
        return this;
    }
}
