namespace Velledex.CdbServices.QF.Interfaces
{
    /// <summary>
    /// An active event receiver: a runnable bound to a thread that also takes events in, so the
    /// thread can both schedule it and send it its terminate requests.
    /// </summary>
    public interface IActiveEvRcvr : IRunnable, IEvRcvr
    {
    }
}
