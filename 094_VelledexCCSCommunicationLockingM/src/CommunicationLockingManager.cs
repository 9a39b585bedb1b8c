/*
 * Keeps an in-memory record of which user context holds the lock on each device, with one private
 * monitor guarding the map so that Lock, UnLock, QueryLockStatus and BreakLock see a consistent
 * view. Each operation looks up the device's SystemId under the monitor and compares the stored
 * holder with the caller's user context through IsEqual. From that it picks a LockingManagerStatus
 * and returns a LockingManagerResult carrying the device, the holder and a Status whose continue
 * flag tells the caller whether to proceed. Exceptions raised inside the try blocks come back as a
 * StatusException with UnexpectedException and a false continue flag. BreakLock removes a lock
 * whoever holds it and reports a BreakLockEvent through the notification service.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Common.Contexts;


namespace Velledex.CCS.Communication.LockingManager.Implementation
{


    /// <summary>
    /// Provides locking services over Devices  
    /// </summary>
    public class CommunicationLockingManager : ICommunicationLockingManager
    {
        /// <summary>
        /// Maps each device to the single user context holding its lock, since Dictionary keys are
        /// unique; it is read and written only inside lock(lockingMapLock).
        /// </summary>
        private readonly Dictionary<SystemId, IUserContext> lockingMap;
        /// <summary>
        /// Dictionary does not support concurrent writers, so every access to lockingMap in this
        /// class first takes this monitor.
        /// </summary>
        private readonly Object lockingMapLock = new Object();
        private readonly INotificationService notificationService;

        public CommunicationLockingManager(
            INotificationService notificationService)
        {
            if(notificationService == null) throw(new ArgumentNullException("notificationService"));

            this.notificationService = notificationService;
            lockingMap = new Dictionary<SystemId, IUserContext>();
        }


        public LockingManagerResult Lock(LockingManagerSpecifier lockingSpecifier)
        {
            if (lockingSpecifier == null) throw (new ArgumentNullException("lockingSpecifier"));

            IUserContext lockingUser = null;

            LockingManagerStatus lockingStatus = LockingManagerStatus.Indeterminate;

            bool continueProcessing = false;

            try
            {
                lock (lockingMapLock)
                {
                    // The lookup and the Add share one critical section, so when two callers race
                    // for a free device only the first adds an entry and the second finds it as a
                    // holder; split apart, Add could throw on a duplicate key.
                    if (!lockingMap.TryGetValue(lockingSpecifier.Device, out lockingUser))
                    {
                        lockingMap.Add(lockingSpecifier.Device, lockingSpecifier.Context.UserContext);

                        lockingUser = lockingSpecifier.Context.UserContext;
                        lockingStatus = LockingManagerStatus.Locked;
                        continueProcessing = true;

                    }
                    else
                    {
                        // A different holder refuses the caller with continue false, and the
                        // result names the current holder.
                        if (!lockingUser.IsEqual(lockingSpecifier.Context.UserContext))
                        {
                            lockingStatus = LockingManagerStatus.UnavailablebyAnotherUser;
                        }
                        else
                        {
                            // A repeat Lock by the holder changes nothing and is not counted: if A
                            // locks, locks again and then unlocks once, the device is free.
                            lockingStatus = LockingManagerStatus.LockedbyConcurrentProcesses;
                            continueProcessing = true;

                        }

                    }
                }
            }
            catch (Exception e)
            {
                var message = String.Format("Lock failed due to unexpected exception. Device<{0}> User:<{1}>", 
                    lockingSpecifier.Device, lockingSpecifier.Context.UserContext);
                throw new StatusException(
                    new Status(LockingManagerStatus.UnexpectedException, StatusType.Error, false), 
                    message, e);
            }

            // Success shows in the continue flag, true only for Locked and
            // LockedbyConcurrentProcesses, and not in the StatusType, which is Error in every
            // outcome here.
            return new LockingManagerResult(
                lockingSpecifier.Device,
                lockingUser,
                new Status(lockingStatus, StatusType.Error,continueProcessing));


        }
        public LockingManagerResult UnLock(LockingManagerSpecifier lockingSpecifier)
        {
            if (lockingSpecifier == null) throw (new ArgumentNullException("lockingSpecifier"));

            IUserContext lockingUser = null;
            LockingManagerStatus lockingStatus = LockingManagerStatus.Indeterminate;
            bool continueProcessing = false;

            try
            {
                lock (lockingMapLock)
                {
                    if (lockingMap.TryGetValue(
                        lockingSpecifier.Device,
                        out lockingUser))
                    {
                        // Only the holder may release the lock; anyone else gets
                        // UnavailablebyAnotherUser, and the result still names the holder.
                        if (lockingSpecifier.Context.UserContext.IsEqual(lockingUser))
                        {
                            lockingMap.Remove(lockingSpecifier.Device);
                            lockingStatus = LockingManagerStatus.Unlocked;
                            // Cleared so that the result of a successful unlock reports no holder.
                            lockingUser = null;
                            continueProcessing = true;
                        }
                        else
                        {
                            lockingStatus = LockingManagerStatus.UnavailablebyAnotherUser;
                        }

                    }
                    else
                    {
                        // Unlocking a device that has no entry is reported as NotLocked with
                        // continue false rather than thrown.
                        lockingStatus = LockingManagerStatus.NotLocked;
                    }

                }
            }
            catch (Exception e)
            {
                var message = String.Format("UnLock failed due to unexpected exception. Device<{0}> User:<{1}>", 
                    lockingSpecifier.Device, lockingSpecifier.Context.UserContext);
                throw new StatusException(
                    new Status(LockingManagerStatus.UnexpectedException, StatusType.Error, false),
                    message, e);
            }
            return new LockingManagerResult(
                lockingSpecifier.Device,
                lockingUser,
                new Status(lockingStatus, StatusType.Error, continueProcessing));

        }

        public LockingManagerResult QueryLockStatus(LockingManagerSpecifier lockingSpecifier)
        {
            if (lockingSpecifier == null) throw (new ArgumentNullException("lockingSpecifier"));

            IUserContext lockingUser = null;
            LockingManagerStatus lockingStatus = LockingManagerStatus.Indeterminate;

            try
            {
                lock(lockingMapLock)
                {
                    if(lockingMap.TryGetValue(
                        lockingSpecifier.Device,
                        out lockingUser))
                    {
                        // The lock checker before a send reads whether the caller holds the lock.
                        lockingStatus = lockingUser.IsEqual(lockingSpecifier.Context.UserContext) ? LockingManagerStatus.LockedSameContext : LockingManagerStatus.LockedAccessDenied;

                    }
                    else
                    {
                        // A free device returns a null holder in the result.
                        lockingStatus = LockingManagerStatus.Unlocked;
                    }

                }
            }
            catch (Exception e)
            {
                var message = String.Format("QueryLockStatus failed due to unexpected exception. Device<{0}> User:<{1}>", 
                    lockingSpecifier.Device, lockingSpecifier.Context.UserContext);
                throw new StatusException(
                    new Status(LockingManagerStatus.UnexpectedException,StatusType.Error, false),
                    message, e);
            }
            // The continue flag is true for every query outcome, LockedAccessDenied included, so
            // only the status value tells whether the caller may act.
            return new LockingManagerResult(
                lockingSpecifier.Device,
                lockingUser,
                new Status(lockingStatus, StatusType.Error, true));


        }


      

        public LockingManagerResult BreakLock(BreakingLockSpecifier breakingLockSpecifier)
        {
            if (breakingLockSpecifier == null) throw (new ArgumentNullException("breakingLockSpecifier"));

            IUserContext lockingUser = null;
            Status lockingStatus;
            SystemId device = breakingLockSpecifier.Device;
            try
            {
                lock (lockingMapLock)
                {
                    // No user comparison is made here: any holder's entry is removed, and the
                    // breaker's context goes only into the event.
                    if (lockingMap.TryGetValue(device, out lockingUser))
                    {
                        lockingMap.Remove(device);
                        lockingStatus = new Status(LockingManagerStatus.Unlocked, StatusType.Error, true);
                        // The event is reported while the monitor is still held, after the entry
                        // has already been removed; if ReportNotification throws, the lock stays
                        // broken but the caller receives a StatusException.
                        notificationService.ReportNotification(new Velledex.CCS.Common.ExternalServices.Notification.Interfaces.BreakLockEvent(device, breakingLockSpecifier.Context));
                    }
                    else
                    {
                        // A missing entry yields LockNotFound with continue false and sends no
                        // notification.
                        lockingStatus =new Status(LockingManagerStatus.LockNotFound, StatusType.Error, false);

                    }

                }
            }
            catch (Exception e)
            {

                // Only the device is formatted here; unlike the other messages, the specifier's
                // context is not read.
                var message = String.Format("BreakLock failed due to unexpected exception. Device<{0}>", device);

                throw new StatusException(
                    new Status(LockingManagerStatus.UnexpectedException, StatusType.Error, false),
                    message, e);
            }
            return new LockingManagerResult(
                device,
                lockingUser,
                lockingStatus);

        }

    }
}
