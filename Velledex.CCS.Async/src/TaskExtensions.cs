using System.Threading.Tasks;

namespace Velledex.CCS.Async
{
    /// <summary>
    /// Helpers for tasks that are started and not awaited.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without awaiting it; a fault is observed here, so it never surfaces
        /// later as an unobserved task exception.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
