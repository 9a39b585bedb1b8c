using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.LockingManager.Interfaces
{
    /// <summary>
    /// Description: This class contains the specifier required to break a locked communication by a user.
    /// This class is used to calls related to ICommunicationLockingManager.BreakLock()
    /// </summary>
    public class BreakingLockSpecifier
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BreakingLockSpecifier(SystemId dev, CallContext context)
        {
            // Only the device is checked here; unlike LockingManagerSpecifier, a null context is
            // accepted and stored as given.
            if (dev == null)
            {
                throw new ArgumentNullException("dev");
            }
            Device = dev;
            Context = context;
        }

        /// <summary>
        /// Device and Context are set once in the constructor and cannot be replaced afterwards.
        /// </summary>
        public SystemId Device { get; private set; }

        public CallContext Context { get; private set; }

    }
}
