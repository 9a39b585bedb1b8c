// Stand-in for Velledex.FoundationFieldbus (the maker's managed FF library): the root of the fieldbus object tree.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace Velledex.FoundationFieldbus
{
    /// <summary>
    /// The process's session with the local 770 server. Its children are the H1 segments the server
    /// holds. Dispose closes the session; the next use of Instance opens a new one.
    /// </summary>
    public sealed class Fieldbus : Node, IDisposable
    {
        private static readonly object InstanceLock = new object();
        private static Fieldbus _instance;

        private readonly object _lock = new object();
        private ServerLink _link;
        private bool _disposed;

        private Fieldbus()
        {
        }

        public static Fieldbus Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new Fieldbus();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>The server's H1 segments.</summary>
        public override ReadOnlyCollection<Node> Children => Segments();

        internal static ReadOnlyCollection<Node> Segments()
        {
            var names = Instance.Request("SEGMENTS").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new ReadOnlyCollection<Node>(names.Select(n => (Node)new Segment(n)).ToList());
        }

        /// <summary>
        /// Sends one request to the server and returns the data of its answer (see ServerLink.Data). A broken
        /// connection is opened again once; a server that can't be reached throws FieldbusException.
        /// </summary>
        internal string Request(string line)
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(nameof(Fieldbus));
                }
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        if (_link == null)
                        {
                            _link = ServerLink.Connect(Cfg770.ServerPort, 5000);
                        }
                        return ServerLink.Data(_link.Request(line));
                    }
                    catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException)
                    {
                        _link?.Dispose();
                        _link = null;
                        if (attempt > 0)
                        {
                            throw new FieldbusException("The 770 server is not reachable: " + e.Message, e);
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (InstanceLock)
            {
                if (_instance == this)
                {
                    _instance = null;
                }
            }
            lock (_lock)
            {
                _disposed = true;
                _link?.Dispose();
                _link = null;
            }
        }
    }

    /// <summary>A node of the fieldbus object tree.</summary>
    public abstract class Node
    {
        /// <summary>The node's children, as the server holds them now; none for a leaf.</summary>
        public virtual ReadOnlyCollection<Node> Children => new ReadOnlyCollection<Node>(new Node[0]);
    }

    /// <summary>This computer as a fieldbus host: its children are the H1 segments of its interfaces.</summary>
    public class Host : Node
    {
        private Host()
        {
        }

        public static Host LocalHost() => new Host();

        public override ReadOnlyCollection<Node> Children => Fieldbus.Segments();
    }

    /// <summary>An H1 segment: its children are the devices on its live list.</summary>
    public class Segment : Node
    {
        internal Segment(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override ReadOnlyCollection<Node> Children
        {
            get
            {
                var entries = Fieldbus.Instance.Request("DEVICES " + Name).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new ReadOnlyCollection<Node>(entries.Select(e => (Node)Device.Parse(e)).ToList());
            }
        }
    }
}
