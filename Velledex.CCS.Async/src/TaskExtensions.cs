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

        /// <summary>
        /// Waits for the task at most the given time: true when it completed in time (its fault, if any, is thrown),
        /// false when the time ran out first (the task itself runs on).
        /// </summary>
        public static async Task<bool> TimeoutAfter(this Task task, int millisecondsTimeout)
        {
            if (await Task.WhenAny(task, Task.Delay(millisecondsTimeout)).ConfigureAwait(false) != task)
            {
                task.FireAndForget();
                return false;
            }

            await task.ConfigureAwait(false);
            return true;
        }
    }
}
