/*
 * Holds the subscription state for one device: its view, subscription id, status and
 * subscription-gone result, plus the latest list of modified parameters.
 * TrySetDeviceModifiedParameterList replaces that list under a lock only if the update's timestamp
 * is not older than the last one accepted, so late updates are dropped. IsEditInProgress reads the
 * list under the same lock and reports whether it has any entries. The other properties are plain
 * accessors without locking.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using System.Linq;


namespace Velledex.DeviceModel.Core.DeviceModelServices.ModifiedVariableListUtility
{
    public class DeviceSubscriptionInformation : IDeviceSubscriptionInformation
    {
        private readonly object objLock = new object();
        /// <summary>
        /// Starting at DateTime.MinValue means the first update is always accepted, whatever its
        /// timestamp.
        /// </summary>
        private DateTime deviceModifiedParameterListLastTimeStamp = DateTime.MinValue;
        private List<SingleResult<IParameter>> deviceModifiedParameterList = new List<SingleResult<IParameter>>();

        public List<SingleResult<IParameter>> DeviceModifiedParameterList
        {
            get { return deviceModifiedParameterList; }
        }

        private SubscribeToModelGoneResult deviceNotifySubscriptionGoneResult;
        public SubscribeToModelGoneResult DeviceNotifySubscriptionGoneResult
        {
            get { return deviceNotifySubscriptionGoneResult; }
            set { deviceNotifySubscriptionGoneResult = value; }
        }
        private Status deviceSubscriptionStatus;
        public Status DeviceSubscriptionStatus
        {
            get { return deviceSubscriptionStatus; }
            set { deviceSubscriptionStatus = value; }
        }
        private SubscriptionId deviceSubscriptionId;
        public SubscriptionId DeviceSubscriptionId
        {
            get { return deviceSubscriptionId; }
            set { deviceSubscriptionId = value; }
        }
        private IView deviceView;
        public IView DeviceView
        {
            get { return deviceView; }
            set { deviceView = value; }
        }

        public bool TrySetDeviceModifiedParameterList(DateTime timeStamp, List<SingleResult<IParameter>> modifiedList)
        {
            bool result = false;
            lock (objLock)
            {
                // Only strictly older timestamps are rejected, so an update with an equal
                // timestamp still replaces the list. For example, after an update stamped t=5, one
                // stamped t=4 returns false and one stamped t=5 is applied.
                if (timeStamp < deviceModifiedParameterListLastTimeStamp)
                {
                    result = false;
                    return result;
                }

                deviceModifiedParameterListLastTimeStamp = timeStamp;
                // The old list is cleared before it is swapped out, so any caller still holding it
                // through DeviceModifiedParameterList now sees it empty.
                if (deviceModifiedParameterList != null)
                    deviceModifiedParameterList.Clear();
                deviceModifiedParameterList = modifiedList;

                result = true;
            }
            return result;
        }

        // Returns true if device has modifications not downloaded
        public bool IsEditInProgress()
        {
            var result = false;
            lock (objLock)
            {
                // A null list counts as no pending edits.
                if (deviceModifiedParameterList != null && deviceModifiedParameterList.Any())
                    result = true;
            }
            return result;
        }
    }
}
