/*
 * Carries the outcome of an unsubscribe call as just a SystemId and a Status, with no Node or
 * other payload. Both fields keep their defaults unless the two-argument constructor or the
 * setters fill them, and values are stored without checks.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// Item returned by the Unsubscribe call.
    /// </summary>
    public class UnsubscribeResult : IResult
    {
        private SystemId id;
        private Status status;

        public UnsubscribeResult()
        {
        }

        public UnsubscribeResult(SystemId id, Status status)
        {
            this.Id = id;
            this.Status = status;
        }

        /// <summary>
        /// ID Association of result.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
            }
        }
    }
}
