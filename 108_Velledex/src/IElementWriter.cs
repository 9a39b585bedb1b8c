/*
 * Contract taking source and parent elements; it returns nothing, so any output goes through side
 * effects or the by-reference read info.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IElementWriter
{
    void WriteElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo);
}
