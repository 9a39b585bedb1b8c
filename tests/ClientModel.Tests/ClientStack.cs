using DeviceHost;
using Velledex.CCS.Client.Bootstrapping;
using Velledex.CCS.Common.Data.Serialization.Bootstrapping;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Common.Status.Serializer;

namespace ClientModel.Tests
{
    /// <summary>
    /// The client layer alone (StatusBootstrapper, SerializationBootstrapper, ClientBootstrapper with
    /// DeviceHost's client settings) on an activity manager (051's) with no address space behind it:
    /// for jobs that need no information model node. DeviceStackFixture runs the whole stack.
    /// </summary>
    internal class ClientStack
    {
        public ClientStack(bool mediatePublishes = true)
        {
            Logger = new RecordingLogger();
            var status = new StatusBootstrapper();
            status.CreateWithoutContainer();
            StatusSerializer = status.StatusSerializer;
            var serialization = new SerializationBootstrapper();
            serialization.CreateWithoutContainer(new DotNetWrapper());
            var activityManager = new ActivityManager(null, null, Logger);
            Client = new ClientBootstrapper();
            Client.CreateWithoutContainer(activityManager, activityManager, Logger, StatusSerializer, serialization.DataSerializationService, null, new ClientSettings(mediatePublishes));
        }

        public RecordingLogger Logger { get; }

        public IStatusSerializer StatusSerializer { get; }

        public ClientBootstrapper Client { get; }
    }
}
