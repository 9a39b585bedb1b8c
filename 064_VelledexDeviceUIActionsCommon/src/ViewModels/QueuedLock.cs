/*
 * Lock that admits callers in the order their Enter calls drew numbered tickets; Exit must follow
 * Enter on the same thread, as it releases the monitor.
 */
using System.Threading;

namespace Velledex.DeviceUI.Actions.Common.ViewModels
{
    public class QueuedLock
    {
        private readonly object _innerLock;
        private int _ticketsCount = 0;
        private int _ticketToRide = 1;

        public QueuedLock()
        {
            _innerLock = new object();
        }

        public void Enter()
        {
            int myTicket = Interlocked.Increment(ref _ticketsCount);
            Monitor.Enter(_innerLock);
            while (true)
            {
                // The first caller draws ticket 1, matching the starting turn, and proceeds; the
                // second draws 2 and waits until Exit advances the turn.
                switch (myTicket == _ticketToRide)
                {
                    case true:
                        return;
                    default:
                        Monitor.Wait(_innerLock);
                        break;
                }
            }
        }

        public void Exit()
        {
            Interlocked.Increment(ref _ticketToRide);
            Monitor.PulseAll(_innerLock);
            Monitor.Exit(_innerLock);
        }
    }
}
