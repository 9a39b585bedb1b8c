/*
 * Contract with no return value, so its only outputs are side effects and the by-reference
 * AttributeReadInfo.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IElementRefUpdater
{
    void UpdateElementReference(IUidSourceNode node, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo);
}
