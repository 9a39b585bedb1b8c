/*
 * Holds the Status of a device scan; the parameterless constructor leaves Status null until a
 * caller sets it.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class ScanDeviceResult
    {
        public Status Status { get; set; }

        public ScanDeviceResult() { }

        public ScanDeviceResult(Status status)
        {
            Status = status;
        }
    }
}
