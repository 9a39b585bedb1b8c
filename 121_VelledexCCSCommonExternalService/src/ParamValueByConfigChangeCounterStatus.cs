/*
 * Status for the parameter-by-counter lookup whose Equals and GetHashCode depend only on
 * StatusData, not on the status type, success flag or inner statuses.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService
{
    public class ParamValueByConfigChangeCounterStatus : Status.Status
    {
        /// <summary>
        /// A successful Debug status whose data is the Success code.
        /// </summary>
        public ParamValueByConfigChangeCounterStatus() : base(ParamValueByConfigChangeCounterStatusCode.Success, StatusType.Debug, true)
        {
        }

        public ParamValueByConfigChangeCounterStatus(object data, IEnumerable<Status.Status> innerStatuses, bool bIsSuccessful) : base(data, StatusType.Debug, innerStatuses, bIsSuccessful)
        {
        }

        public ParamValueByConfigChangeCounterStatus(object data, bool bIsSuccessful) : base(data, StatusType.Debug, bIsSuccessful)
        {
        }

        public ParamValueByConfigChangeCounterStatus(object data, StatusType type, IEnumerable<Status.Status> innerStatuses, bool bIsSuccessful) : base(data, type, innerStatuses, bIsSuccessful)
        {
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            var status = obj as ParamValueByConfigChangeCounterStatus;
            if (status == null)
            {
                return false;
            }

            // Returns true when both data values are null, before the null checks below can reject
            // them.
            if (StatusData == status.StatusData)
            {
                return true;
            }

            if (StatusData == null)
            {
                return false;
            }

            if (status.StatusData == null)
            {
                return false;
            }

            // Two statuses holding equal data, such as the same code, compare equal even if one is
            // marked successful and the other is not.
            return StatusData.Equals(status.StatusData);
        }

        public override int GetHashCode()
        {
            // Null data hashes to zero, consistent with Equals treating two null-data statuses as
            // equal.
            if (StatusData == null)
            {
                return 0;
            }

            return StatusData.GetHashCode();
        }
    }
}
