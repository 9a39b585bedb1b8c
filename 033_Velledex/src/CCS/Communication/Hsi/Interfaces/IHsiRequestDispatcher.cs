namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// An HSI part that hands requests to per-device queues worked by a thread pool.
    /// </summary>
    public interface IHsiRequestDispatcher : IHsiIncomingRequestQueue
    {
    }
}
