using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;

namespace Velledex.UIPHosting
{
    ///<summary>
    /// The LockManagerFactory class is creates a lock manager.
    ///</summary>
    public class LockManagerFactory : ILockManagerFactory
    {
        private readonly ILogger _logger;
        private readonly IActivityManager _activityManager;

        ///<summary>
        /// The LockManagerFactory constructor initializes the activity manager and logger instances.
        ///</summary>
        public LockManagerFactory(IActivityManager activityManager, ILogger logger )
        {
            // Both dependencies are checked here because LockManager itself accepts nulls without
            // checking.
            if (activityManager == null)
            {
                throw(new ArgumentNullException("activityManager"));
            }

            if (logger == null)
            {
                throw(new ArgumentNullException("logger"));
            }

            _activityManager = activityManager;
            _logger = logger;
        }
        ///<summary>
        /// The Create function returns an ILockManager instance.
        ///</summary>
        public ILockManager Create()
        {
            // Every call returns a new manager with its own lock count, so nesting is counted only
            // within one manager instance.
            return new LockManager(_activityManager,_logger);
        }
    }
}
