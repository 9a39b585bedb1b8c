/*
 * Wraps a serialized status in a named XML element. AddStatus appends the wrapper to the given
 * container and returns it, while CreateStatusElement returns it detached; both use the injected
 * serializer the same way.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Serializer;

/// <summary>
/// FDI Information Model - Status serializer implementation.
/// </summary>
public class StatusXmlWriter : IStatusXmlFactory
{
    private readonly IStatusSerializer _myStatusSerialize;

    public StatusXmlWriter(IStatusSerializer statusSerializer)
    {
        _myStatusSerialize = statusSerializer;
    }

    /// <inheritdoc/>
    public XElement AddStatus(XElement rootContainer, string elementName, Status attributeStatus)
    {
        XElement attributeStatusXML;

        attributeStatusXML = _myStatusSerialize.Serialize(attributeStatus);

        XElement attributeStatusFdi = new XElement(elementName);
        attributeStatusFdi.Add(attributeStatusXML);

        // The returned wrapper is the same instance that now sits inside rootContainer, so callers
        // can keep adding to it.
        rootContainer.Add(attributeStatusFdi);

        return attributeStatusFdi;
    }

    /// <inheritdoc/>
    public XElement CreateStatusElement(string elementName, Status attributeStatus)
    {
        XElement attributeStatusXML;

        attributeStatusXML = _myStatusSerialize.Serialize(attributeStatus);
        XElement attributeStatusFdi = new XElement(elementName);
        attributeStatusFdi.Add(attributeStatusXML);

        return attributeStatusFdi;
    }

    /// <inheritdoc/>
    public XElement CreateEmptyElement()
    {
        // Builds an AttributeStatus wrapper from whatever status a fresh StatusBuilder produces
        // with no settings applied.
        return CreateStatusElement("AttributeStatus", new StatusBuilder().BuildStatus());
    }
}
