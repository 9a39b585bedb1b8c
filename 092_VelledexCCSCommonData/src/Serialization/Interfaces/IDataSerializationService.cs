using System.Xml.Linq;

namespace Velledex.CCS.Common.Data.Serialization.Interfaces
{
    /// <summary>
    /// Serializes a value to a SerializableData element holding its type name and data, and reads it back.
    /// </summary>
    public interface IDataSerializationService
    {
        XElement Serialize(object data);

        object Deserialize(XElement xData);

        void AddSerializer(IDataSerializer serializer);
    }
}
