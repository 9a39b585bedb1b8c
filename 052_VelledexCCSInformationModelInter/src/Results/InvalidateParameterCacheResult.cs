/*
 * Reports the outcome of invalidating a parameter cache with only a system id and a status. Unlike
 * the other results, it carries no node.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class InvalidateParameterCacheResult : IResult
    {
        /// <summary>
        /// Both properties keep their defaults until set.
        /// </summary>
        public InvalidateParameterCacheResult() { }

        public InvalidateParameterCacheResult(SystemId id, Status status)
        {
            Id = id;
            Status = status;
        }

        public SystemId Id
        {
            get;
            set;
        }

        public Status Status
        {
            get;
            set;
        }
    }
}
