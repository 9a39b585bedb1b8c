using System.Collections.Generic;
using Velledex.CCS.Client.Bootstrapping;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.Conventional.Client.Bootstrapping;
using Velledex.CCS.InformationModel.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// The client layer on the information model, as the host starts it: 100's ClientBootstrapper with the information
    /// model's activity, subscription and unsolicited-UI managers, then 041's conventional device views injected into its
    /// model factory. Jobs go through <see cref="ModelFactory"/> with a <see cref="ModelContext"/>.
    /// </summary>
    public class DeviceClient
    {
        private DeviceClient(ClientBootstrapper bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        /// <summary>The client bootstrapper that built the client (its factories are in FactoryCollection).</summary>
        public ClientBootstrapper Bootstrapper { get; private set; }

        /// <summary>The client's model factory: device, template and historic views, access control, generic nodes.</summary>
        public IModelFactory ModelFactory => Bootstrapper.ModelFactory;

        /// <summary>Builds the client on the information model's managers (ClientBootstrapper, then ConventionalDeviceBootstrapper).</summary>
        public static DeviceClient Start(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IUnsolicitedUiActionManager unsolicitedUiActionManager, ILogger logger, IStatusSerializer statusSerializer,
            IDataSerializationService dataSerializer, IClientSubsystemSettings settings)
        {
            var client = new ClientBootstrapper();
            client.CreateWithoutContainer(activityManager, subscriptionActivityManager, logger, statusSerializer, dataSerializer, unsolicitedUiActionManager, settings);
            new ConventionalDeviceBootstrapper().InjectIntoClient(client.ModelFactory, activityManager, client.FactoryCollection, logger, subscriptionActivityManager);
            return new DeviceClient(client);
        }
    }

    /// <summary>
    /// The host's client settings: a UID content publish whose XML equals the one published before is dropped
    /// (UidContentPublisher) unless the host turns mediation off.
    /// </summary>
    public class ClientSettings : IClientSubsystemSettings
    {
        public ClientSettings(bool mediateUidContentPublish = true)
        {
            MediateUidContentPublishBasedOnXmlStringCompare = mediateUidContentPublish;
        }

        public bool MediateUidContentPublishBasedOnXmlStringCompare { get; private set; }
    }

    /// <summary>
    /// The host's model context for the client's calls: the host's user, the language, and the max age (ms) a cached value
    /// may have (0: read from the device).
    /// </summary>
    public class ModelContext : IModelContext, IMaxAgeResolver
    {
        private readonly string _user;
        private readonly uint _maxAge;

        public ModelContext(string user = "DeviceHost", string language = "en", uint maxAge = 0)
        {
            _user = user;
            UserContext = new UserContext(user);
            LanguageName = language;
            MaxAgeResolver = this;
            _maxAge = maxAge;
        }

        public IUserContext UserContext { get; set; }

        public string LanguageName { get; set; }

        public IMaxAgeResolver MaxAgeResolver { get; set; }

        public List<string> GetTraceIds() => new List<string> { "DeviceHost", _user };

        public uint GetMaxAge() => _maxAge;
    }
}
