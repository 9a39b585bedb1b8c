/*
 * Contract shaped like IElementWriter's method but returning an XElement; read info is passed by
 * reference.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IUiElementUpdater
{
    XElement UpdateUiElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo);
}
