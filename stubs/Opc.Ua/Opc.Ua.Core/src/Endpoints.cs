// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core): the endpoint a client session is configured for.
namespace Opc.Ua
{
    /// <summary>An endpoint of a server as a client configured it.</summary>
    public class ConfiguredEndpoint
    {
        public ConfiguredEndpoint(ConfiguredEndpointCollection collection, EndpointDescription description, EndpointConfiguration configuration)
        {
            Description = description;
            Configuration = configuration ?? new EndpointConfiguration();
        }

        public EndpointDescription Description { get; private set; }
        public EndpointConfiguration Configuration { get; private set; }
        public System.Uri EndpointUrl { get { return Description != null && Description.EndpointUrl != null ? new System.Uri(Description.EndpointUrl) : null; } }
    }

    /// <summary>The endpoints a client keeps; a configured endpoint may belong to none.</summary>
    public class ConfiguredEndpointCollection : System.Collections.Generic.List<ConfiguredEndpoint> { }
}
