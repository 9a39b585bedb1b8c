/*
 * Converts a whole Status, with its data and inner statuses, to and from XML.
 */
using System.Xml.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public interface IStatusSerializer
    {
        XElement Serialize(Status status);
        Status Deserialize(XElement status);
    }
}
