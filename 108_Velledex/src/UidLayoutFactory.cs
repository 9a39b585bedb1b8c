/*
 * Creates the empty UidLayoutInformation root element with xml:space set to preserve.
 */
using System.Xml.Linq;

public class UidLayoutFactory
{
    public static XElement CreateRoot()
    {
        return new XElement("UidLayoutInformation", new XAttribute(XNamespace.Xml + "space", "preserve"));
    }
}
