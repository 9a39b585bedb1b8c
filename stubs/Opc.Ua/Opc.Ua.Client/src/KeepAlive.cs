// Stand-in for the OPC UA .NET SDK (Opc.Ua.Client): the session interface and the keep-alive a session raises.
using System;

namespace Opc.Ua.Client
{
    /// <summary>A client session (implemented by Session).</summary>
    public interface ISession
    {
    }

    /// <summary>Raised after each keep-alive of a session.</summary>
    public delegate void KeepAliveEventHandler(ISession session, KeepAliveEventArgs e);

    /// <summary>The outcome of a keep-alive: Good with the server's state, or the error that ended the read.</summary>
    public class KeepAliveEventArgs : EventArgs
    {
        public KeepAliveEventArgs(ServiceResult status, ServerState currentState, DateTime currentTime)
        {
            Status = status;
            CurrentState = currentState;
            CurrentTime = currentTime;
        }

        public ServiceResult Status { get; private set; }
        public ServerState CurrentState { get; private set; }
        public DateTime CurrentTime { get; private set; }
    }
}
