/*
 * Event data for a system management error: an FflibSystemManagementReasonCode and a text
 * description, both set at construction and read-only afterwards.
 */
using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class EventSystemManagementErrorSpecifier : EventArgs
    {
        public EventSystemManagementErrorSpecifier(FflibSystemManagementReasonCode reasonCode, string description)
        {
            ReasonCode = reasonCode;
            Description = description;
        }

        public FflibSystemManagementReasonCode ReasonCode { get; }

        public string Description { get; }
    }
}
