using Velledex.CCS.Client.Bootstrapping;
using Velledex.CCS.Common.Data.Serialization.Bootstrapping;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Common.Status.Serializer;

namespace ClientModel.Tests
{
    /// <summary>
    /// The client layer as a host starts it (StatusBootstrapper, SerializationBootstrapper,
    /// ClientBootstrapper). The information model bootstrapper (047) does not build yet, so the
    /// activity manager (051's) has no address space behind it: only jobs that need no information
    /// model node run here.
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
