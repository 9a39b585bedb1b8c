/*
 * Result values a frame-processing step reports, such as NotEnoughData, Completed or Retry.
 */
namespace uModbus.TCPDriver
{
    internal enum FrameProcessStatus
    {
        None,
        More,
        NotEnoughData,
        Error,
        Completed,
        Failed,
        Retry
    }
}
