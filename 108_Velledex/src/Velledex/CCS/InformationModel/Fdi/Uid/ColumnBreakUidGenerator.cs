/*
 * Writes an empty ColumnBreak element into the parent and uses none of the source element, item
 * reference, node context or read info.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    public class ColumnBreakUidGenerator : IElementWriter
    {
        public void WriteElement(XElement uidElement, XElement parentElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement content = new XElement("ColumnBreak");
            parentElement.Add(content);
        }
    }
}
