/*
 * Finds the data serializer that handles a given status data type.
 */
using System;

namespace Velledex.CCS.Common.Status.Serializer
{
    public interface IStatusDataSerializerLocator
    {
        IStatusDataSerializer GetStatusDataSerializer(Type statusDataType);
    }
}
