/*
 * Contract that takes a node, an XDocument and a call context, returns an unsigned number, and
 * receives read info by reference.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;

public interface IDocumentVersionWriter
{
    uint WriteDocumentVersion(ConfigurationNode3 node, XDocument document, CallContext context, ref AttributeReadInfo readInfo);
}
