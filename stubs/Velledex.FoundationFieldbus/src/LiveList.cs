// Stand-in for Velledex.FoundationFieldbus (the maker's managed FF library): live list change notices from the 770 server.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Velledex.FoundationFieldbus
{
    /// <summary>How a device on the live list changed.</summary>
    public enum ChangeType
    {
        Added = 1,
        Changed = 2,
        Removed = 3,

        // Other spellings of the members above.
        Add = Added,
        Modified = Changed,
        Remove = Removed,
        DeviceAdded = Added,
        DeviceChanged = Changed,
        DeviceRemoved = Removed,
    }

    public class LiveListEventArgs : EventArgs
    {
        public LiveListEventArgs(IPhysicalDevice changedDevice, ChangeType change)
        {
            ChangedDevice = changedDevice;
            Change = change;
        }

        public IPhysicalDevice ChangedDevice { get; }

        public ChangeType Change { get; }
    }

    /// <summary>
    /// The live lists of the server's segments. While LiveListChanges has handlers, a connection to the 770 server
    /// receives its notices (a device added, changed or removed) and raises the event on that connection's thread;
    /// the first handler opens it before the subscription returns, the last one removed closes it.
    /// </summary>
    public sealed class LiveList
    {
        private readonly object _lock = new object();
        private EventHandler<LiveListEventArgs> _handlers;
        private ServerLink _watch;

        private LiveList()
        {
        }

        public static LiveList Instance { get; } = new LiveList();

        public event EventHandler<LiveListEventArgs> LiveListChanges
        {
            add
            {
                lock (_lock)
                {
                    if (_watch == null)
                    {
                        try
                        {
                            var watch = ServerLink.Connect(Cfg770.ServerPort, 5000);
                            ServerLink.Data(watch.Request("WATCH"));
                            _watch = watch;
                            new Thread(() => Receive(watch)) { IsBackground = true, Name = "LiveList" }.Start();
                        }
                        catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException)
                        {
                            throw new FieldbusException("The 770 server is not reachable: " + e.Message, e);
                        }
                    }
                    _handlers += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _handlers -= value;
                    if (_handlers == null && _watch != null)
                    {
                        _watch.Dispose();
                        _watch = null;
                    }
                }
            }
        }

        /// <summary>Notices are "ADD|CHANGE|REMOVE address:deviceId"; the thread ends when the connection closes.</summary>
        private void Receive(ServerLink watch)
        {
            try
            {
                while (true)
                {
                    var notice = watch.ReadLine().Split(' ');
                    var change = notice[0] == "ADD" ? ChangeType.Added : notice[0] == "CHANGE" ? ChangeType.Changed : ChangeType.Removed;
                    EventHandler<LiveListEventArgs> handlers;
                    lock (_lock)
                    {
                        handlers = _watch == watch ? _handlers : null;
                    }
                    handlers?.Invoke(this, new LiveListEventArgs(Device.Parse(notice[1]), change));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                lock (_lock)
                {
                    if (_watch == watch)
                    {
                        _watch = null;
                    }
                }
                watch.Dispose();
            }
        }
    }

    /// <summary>A fieldbus request the server or the device refused; FMS errors read "... Class n SubClass m Code k".</summary>
    public class FieldbusException : Exception
    {
        public FieldbusException(string message)
            : base(message)
        {
        }

        public FieldbusException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
