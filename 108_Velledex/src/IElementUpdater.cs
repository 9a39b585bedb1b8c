/*
 * Contract taking specifier and element XElements with a reference; it returns nothing, and read
 * info travels by reference.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IElementUpdater
{
    void UpdateElement(XElement specifier, XElement element, Reference reference, NodeContext context, ref AttributeReadInfo readInfo);
}
