using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.LockingManager.Interfaces
{
    /// <summary>
    /// This class Represents a specifier to specify inputs when calling the  ICommunicationLockingManager interface method 
    /// calls related to communication locking,i.e. Lock,UnLock,QueryLockStatus,BreakLock method calls
    /// </summary>
    public class LockingManagerSpecifier  
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LockingManagerSpecifier"/> class.
        /// </summary>
        /// <param name="dev">The device.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">
        /// context
        /// or
        /// dev
        /// </exception>
        public LockingManagerSpecifier(SystemId dev, CallContext context)
        {
            // Both device and context are required here, so every Lock, UnLock and QueryLockStatus
            // request carries caller context.
            if (dev == null)
            {
                throw new ArgumentNullException("dev");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            Device = dev;
            Context = context;
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>
        /// The device.
        /// </value>
        public SystemId Device
        {
            // The setter is public and unchecked, so Device can be set to null after construction
            // even though the constructor rejects null.
            get;
            set;    
        }


        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>

        public CallContext Context
        {
            // Context can likewise be reassigned or set to null after construction; the
            // constructor checks only guard the initial values.
            get;
            set;
        }

    }
}
