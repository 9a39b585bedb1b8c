/*
 * Builds an XmlNodeWrapper for a resource menu node within a call context.
 */
using Velledex.CCS.Common.Contexts;

public interface IXmlNodeFactory
{
	XmlNodeWrapper CreateXmlNode(IResourceMenuNode node, CallContext context);
}
