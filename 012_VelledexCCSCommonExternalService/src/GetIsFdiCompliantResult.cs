/*
 * Pairs a status with a compliance flag, both set only by the constructor.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public class GetIsFdiCompliantResult
    {
        public Status.Status Status { get; private set; }
        /// <summary>
        /// Stored as passed in; nothing here ties its value to Status.
        /// </summary>
        public bool IsFdiCompliant { get; private set; }
        public GetIsFdiCompliantResult(Status.Status status, bool isFdiCompliant)
        {
            Status = status;
            IsFdiCompliant = isFdiCompliant;
        }
    }
}
