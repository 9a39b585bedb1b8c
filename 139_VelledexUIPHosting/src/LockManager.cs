using System.Diagnostics;
using System.Threading;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.UipHosting.Logging;

namespace Velledex.UIPHosting
{
    ///<summary>
    /// The LockManager class is resposible for initiating and exitlock commands to the target device.
    ///</summary>
    public class LockManager : ILockManager
    {
        private readonly ILogger _logger;
        private readonly IActivityManager _activityManager;
        private bool _lockIsEngaged;
        /// <summary>
        /// Number of lock requests counted as held. Changed only through Interlocked, so nested
        /// requests from several threads are not lost.
        /// </summary>
        private int _lockCount;
        ///<summary>
        /// The LockManager constructor initializes the activity manager and logger instances.
        ///</summary>
        public LockManager(IActivityManager activityManager, ILogger logger)
        {
            _activityManager = activityManager;
            _logger = logger;
        }
        ///<summary>
        /// The InitLock function performs the info model activity manager GetLock instance call and returns a LockResult.
        ///</summary>
        public LockResult InitLock(LockSpecifier lockSpecifier)
        {
			// Reading with CompareExchange(0,0) gives an atomic read. When a lock is already
			// counted the request is answered locally: with a count of 1 this returns
			// success, leaves the count at 2 and sends nothing to the device.
			if (Interlocked.CompareExchange(ref _lockCount, 0,0) > 0)
			{	
				Interlocked.Increment(ref _lockCount);
				return new LockResult(lockSpecifier.Id, new Status(null, StatusType.Success, true), null);
			}
			// With a count of 0 the lock request goes to the information model.
			return InitLock_Internal(lockSpecifier);
		}
		
		private LockResult InitLock_Internal(LockSpecifier lockSpecifier)
		{
            // Blocks on EndLock right away, so InitLock is synchronous and the callback is left
            // empty.
            var asyncResult = _activityManager.BeginLock(lockSpecifier, ar => { }, null);
            var lockResult = _activityManager.EndLock(asyncResult);

            if (lockResult.Status.IsSuccessful)
            {
				Interlocked.Increment (ref _lockCount);
                _lockIsEngaged = true;
            }
            else if (!(lockResult.Status.StatusData is StatusCodes.InformationModelStatus))
            {
               _lockIsEngaged=false;
            } else
            {
                var statusData = (StatusCodes.InformationModelStatus)lockResult.Status.StatusData;

                // LockAvailable is accepted as a valid lock, so it is counted and reported as
                // successful like a real success.
                if (statusData == StatusCodes.InformationModelStatus.LockAvailable)
                {
                    var logEntry = new UipHostLogEntry("UIP Hosting - InitLock. Received lock status that is considered valid. Replacing unsuccessful status with a successful flag.", TraceEventType.Information);
                    logEntry.ExtendedProperties.Add("Status", lockResult.Status);
                    _logger.Log(logEntry);

					Interlocked.Increment (ref _lockCount);
                    _lockIsEngaged = true;

                    // Keeps the original status type but forces the success flag, so callers
                    // checking IsSuccessful carry on.
                    lockResult = new LockResult(lockResult.Id, new Status(null, lockResult.Status.StatusType, true), lockResult.Node);
                }
            }
            return lockResult;

        }

        ///<summary>
        /// The Exitlock function performs the info model activity manager EndLock instance call and returns a UnlockResult.
        ///</summary>
        public UnlockResult Exitlock(UnlockSpecifier unlockSpecifier)
        {
            // Mirrors InitLock: with a count of 3 this only lowers it to 2 and returns success
            // without contacting the device.
            if (Interlocked.CompareExchange(ref _lockCount, 0,0)>1)
            {
				Interlocked.Decrement(ref _lockCount);
				return new UnlockResult(unlockSpecifier.Id, new Status(null, StatusType.Success, true), null);
			}	
			// With none counted this manager took no lock (InitLock found it already owned by the
			// user, as the device screen holds it), so the device stays locked; with 1 the unlock
			// request goes to the information model.
			if (Interlocked.CompareExchange(ref _lockCount, 0,0) < 1)
			{
				return new UnlockResult(unlockSpecifier.Id, new Status(null, StatusType.Success, true), null);
			}
			return Exitlock_Internal(unlockSpecifier);
		}
		
		///<summary>
        /// The Exitlock function performs the info model activity manager EndLock instance call and returns a UnlockResult.
        ///</summary>
        private UnlockResult Exitlock_Internal(UnlockSpecifier unlockSpecifier)
		{
			var asyncResult = _activityManager.BeginUnlock(unlockSpecifier, ar => { }, null);
			var unlockResult = _activityManager.EndUnlock(asyncResult);

			if (unlockResult.Status.IsSuccessful)
			{
				Interlocked.Decrement (ref _lockCount);
				_lockIsEngaged = false;
			}
			else if (unlockResult.Status.StatusData is StatusCodes.InformationModelStatus)
            {
                var statusData = (StatusCodes.InformationModelStatus)unlockResult.Status.StatusData;

                // These statuses mean the device is not held by this locking flow, so the unlock
                // is counted as done and reported successful.
                if (statusData == StatusCodes.InformationModelStatus.NotBeingControlledByLockingFlows
                    || statusData == StatusCodes.InformationModelStatus.CommDevNotBeingControlledByLockingFlows)
                {
					var logEntry = new UipHostLogEntry("UIP Hosting - ExitLock. Received unlock status that is considered valid. Replacing unsuccessful status with a successful flag.", TraceEventType.Information);
					logEntry.ExtendedProperties.Add("Status", unlockResult.Status);
					_logger.Log(logEntry);

					Interlocked.Decrement (ref _lockCount);
					_lockIsEngaged = false;
					// Unlike InitLock, the original status data is kept so callers can still see
					// which code was replaced.
					unlockResult = new UnlockResult(unlockResult.Id, new Status(unlockResult.Status.StatusData, unlockResult.Status.StatusType, true), unlockResult.Node);
                }

            }
            return unlockResult;

		}
		
		///<summary>
        /// The IsLockOn function returns true when the lock is engaged.
        ///</summary> 
        public bool IsLockOn()
        {
            // Set by the last device lock or unlock answer, not by the nested count, so it can
            // stay true while nested requests are outstanding.
            return _lockIsEngaged;
        }
	}
}
