using System;
using System.Xml.Linq;

namespace Velledex.CCS.Common.Data.Serialization.Interfaces
{
    /// <summary>
    /// Turns values of the types it supports into XML and back; DataSerializationService picks the one serializer supporting a type.
    /// </summary>
    public interface IDataSerializer
    {
        bool IsSupported(Type dataType);

        XElement Serialize(Type dataType, object data);

        /// <summary>
        /// Reads the value back from the whole SerializableData element the service wrote.
        /// </summary>
        object Deserialize(Type dataType, XElement xSerializableData);
    }
}
