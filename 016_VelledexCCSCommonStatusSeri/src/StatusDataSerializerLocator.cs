/*
 * Picks, from a fixed set of data serializers, the one whose IsSupported accepts a type.
 * StatusSerializer calls it both when writing and when reading status data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Common.Status.Serializer
{
    public class StatusDataSerializerLocator : IStatusDataSerializerLocator
    {
        private readonly IEnumerable<IStatusDataSerializer> _statusDataSerializers;

        public StatusDataSerializerLocator(IEnumerable<IStatusDataSerializer> serializers)
        {
            if (serializers == null)
            {
                throw new ArgumentNullException("serializers");
            }

            _statusDataSerializers = serializers;
        }

        public IStatusDataSerializer GetStatusDataSerializer(Type statusDataType)
        {
            // SingleOrDefault throws InvalidOperationException if two serializers accept the type,
            // so registered serializers must not overlap; the stored sequence is enumerated afresh
            // on each lookup.
            var serializer = _statusDataSerializers.SingleOrDefault(s => s.IsSupported(statusDataType));
            if (serializer == null)
            {
                throw new KeyNotFoundException(string.Format("Could not locate a serializer for type {0}.",statusDataType));
            }

            return serializer;
        }
    }
}
