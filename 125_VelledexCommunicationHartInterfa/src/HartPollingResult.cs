/*
 * Event arguments that bundle the devices found with a status, and are used both for the
 * PollingCompleted event and for the NewDeviceFound event.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.Communication.HartInterfaces.AvengerXP
{
    public class HartPollingResult : EventArgs
    {
        /// <summary>
        /// The caller's list reference is kept as passed, so a null list or later edits by the
        /// caller show through here.
        /// </summary>
        public List<HartDeviceInformation> Devices { get; protected set; }
        public Status Status { get; protected set; }

        public HartPollingResult(List<HartDeviceInformation> devices, Status status)
        {
            Devices = devices;
            Status = status;
        }
    }
}
