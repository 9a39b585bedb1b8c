/*
 * Lifecycle stages of a request: ready, send, receive, completed or retry.
 */
namespace uModbus.TCPDriver
{
    internal enum RequestState
    {
        None,
        Ready,
        Send,
        Receive,
        Completed,
        Retry,
    }
}
