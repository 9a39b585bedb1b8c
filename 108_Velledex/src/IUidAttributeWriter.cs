using System;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;

/// <summary>
/// Writes the bookmark of a UID element (which generator wrote it, for which DD item type and item), so that the
/// element can be found and built again from the bookmark alone.
/// </summary>
public interface IUidAttributeWriter
{
    /// <summary>Adds a Bookmark element for the generator, DD item type and item to the element.</summary>
    void AddBookmarkElement(XElement location, Type uidGeneratorType, Type ddItemType, DdItemReferenceIdentifier referenceIdentifier);

    /// <summary>The bookmark text for the generator, DD item type and item; null unless the status is successful.</summary>
    Status BuildBookmarkXml(Type uidGeneratorType, Type ddItemType, DdItemReferenceIdentifier referenceIdentifier, out string bookmarkData);
}
