/*
 * Contract that derives an ImsMenuStyle for an XML element, given the parent's style, a reference
 * and a node context.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IMenuStyleResolver
{
    ImsMenuStyle ResolveMenuStyle(XElement element, ImsMenuStyle parentStyle, Reference reference, NodeContext context);
}
