using System.Collections.Concurrent;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

namespace ClientModel.Tests
{
    internal class RecordingLogger : ILogger
    {
        public readonly ConcurrentQueue<LogEntry> Entries = new ConcurrentQueue<LogEntry>();

        public bool ShouldLog(LogEntry entry) => true;

        public void Log(LogEntry entry) => Entries.Enqueue(entry);

        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Enqueue(entry);
    }

    /// <summary>The host's client settings (no host class serves IClientSubsystemSettings yet).</summary>
    internal class ClientSettings : IClientSubsystemSettings
    {
        public ClientSettings(bool mediate) { MediateUidContentPublishBasedOnXmlStringCompare = mediate; }

        public bool MediateUidContentPublishBasedOnXmlStringCompare { get; }
    }
}

namespace ClientModel.Tests
{
    using System.Collections.Generic;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Contexts;

    /// <summary>The host's model context: user, language and max age of the client's calls.</summary>
    internal class ModelContext : IModelContext, IMaxAgeResolver
    {
        public ModelContext()
        {
            UserContext = new TestUser();
            LanguageName = "en";
            MaxAgeResolver = this;
        }

        public IUserContext UserContext { get; set; }

        public string LanguageName { get; set; }

        public IMaxAgeResolver MaxAgeResolver { get; set; }

        public List<string> GetTraceIds() => new List<string> { "ClientModel.Tests" };

        public uint GetMaxAge() => 0;
    }

    internal class TestUser : IUserContext
    {
        public string Name => "tester";

        public bool IsEqual(IUserContext other) => other is TestUser;
    }
}
