/*
 * Diagnostic event that only carries a thread-pool queue size and worker size, fixed at
 * construction; unlike the other events here it defines no MakeRootObject override.
 */
using Velledex.CCS.Diagnostics;


namespace Velledex.CCS.Configuration.Bootstrapper.Events
{
    public class ThreadPoolInfoEvent : DiagnosticEvent
    {
        private readonly int _queueSize;
        private readonly int _workerSize;

        public int QueueSize
        {
            get { return _queueSize; }
        }

        public int WorkerSize
        {
            get { return _workerSize; }
        }

        public ThreadPoolInfoEvent(int queueSize, int workerSize)
        {
            _queueSize = queueSize;
            _workerSize = workerSize;
        }
    }
}
