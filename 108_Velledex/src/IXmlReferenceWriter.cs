/*
 * Contract of four operations on a parent XElement and a Reference: two return XElements and two
 * return bool, one filling an element by ref.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

public interface IXmlReferenceWriter
{
    XElement WriteReference(XElement parent, Reference reference, bool hasReference, XElement element);
    bool HasReference(XElement parent, Reference reference);
    bool TryGetReference(XElement parent, Reference reference, ref XElement element);
    XElement ReplaceReference(XElement parent, Reference reference, XElement element);
}
