/*
 * Builds a status serializer by hand, wiring it to a locator over two data serializers, and
 * exposes it through a settable property.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Status.Serializer;


namespace Velledex.CCS.Common.Status.Bootstrapping
{
    public class StatusBootstrapper
    {
        private IStatusSerializer _statusSerializer;

        public IStatusSerializer StatusSerializer
        {
            get => _statusSerializer;
            set => _statusSerializer = value;
        }

        public void CreateWithoutContainer()
        {
            // Each call replaces any serializer already assigned, including one set through the
            // property.
            StatusSerializer = new StatusSerializer(new StatusDataSerializerLocator(new List<IStatusDataSerializer>
            {
                new EddWrapperErrorStatusDataSerializer(),
                new EnumStatusDataSerializer()
            }));
        }
    }
}
