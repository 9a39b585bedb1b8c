/*
 * Converts one kind of status data to and from XML; IsSupported tells which data types it handles.
 */
using System;
using System.Xml.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public interface IStatusDataSerializer
    {
        bool IsSupported(Type statusDataType);
        XElement Serialize(object statusData);
        object Deserialize(XElement statusData);
    }
}
