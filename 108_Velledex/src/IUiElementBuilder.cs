/*
 * Contract with one void operation taking a node, an element and a context, and one operation
 * returning an XElement for a node.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IUiElementBuilder
{
    void BuildUiElement(INode node, XElement element, CallContext context);
    XElement GetUiElement(INode node);
}
