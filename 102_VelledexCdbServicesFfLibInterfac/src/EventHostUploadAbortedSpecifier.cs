/*
 * Event arguments holding an FfLib error text and code.
 */
using System;

namespace Velledex.CdbServices.FfLib.Interfaces
{
    public class EventHostUploadAbortedSpecifier : EventArgs
    {
        public EventHostUploadAbortedSpecifier(string sFfLibErrorString, uint fflibErrorCode)
        {
            SFfLibErrorString = sFfLibErrorString;
            // Casts without a range check, so an unnamed code keeps its numeric value.
            FflibErrorCode = (FflibErrorCodes) fflibErrorCode;
        }

        public string SFfLibErrorString { get; }

        public FflibErrorCodes FflibErrorCode { get; }
    }
}
