/*
 * Contract that turns an arbitrary object into an XElement.
 */
using System.Xml.Linq;

public interface IXmlConverter
{
    XElement Convert(object value);
}
