/*
 * Pairs an XElement with the ItemCollections given as its owner; neither can change after
 * construction.
 */
using System.Xml.Linq;

public class XmlNodeWrapper
{
	public XElement Element { get; private set; }

	public ItemCollections Owner { get; private set; }

	public XmlNodeWrapper(XElement element, ItemCollections owner)
	{
		Element = element;
		Owner = owner;
	}
}
