using System;
using System.IO;
using DeviceHost;

namespace HostRigs
{
    /// <summary>
    /// DeviceHost's stack as it ships (DeviceHost.settings.xml), started with its log in a temp folder of its own;
    /// Dispose shuts it down and deletes the folder. Linked into each test project that runs the stack.
    /// </summary>
    public class StartedDeviceStack : IDisposable
    {
        private readonly string _dir;

        /// <param name="prefix">The start of the temp log folder's name (the test project's name).</param>
        public StartedDeviceStack(string prefix)
        {
            _dir = Path.Combine(Path.GetTempPath(), prefix + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            Settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            Settings.LogFolder = _dir;
            Stack = new DeviceStack(Settings);
            Stack.Start();
        }

        public DeviceHostSettings Settings { get; }

        public DeviceStack Stack { get; }

        public void Dispose()
        {
            BeforeShutdown();
            Stack.Shutdown();
            try
            {
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>What a fixture releases before the stack shuts down.</summary>
        protected virtual void BeforeShutdown()
        {
        }
    }
}
