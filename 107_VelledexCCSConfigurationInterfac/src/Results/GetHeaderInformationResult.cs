using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Pairs the request status with the DD header information. Neither argument is checked, so
    /// HeaderInfo or Status may be null.
    /// </summary>
    public class GetHeaderInformationResult
    {
        /// <summary>
        /// Constructor taking a status and header information
        /// </summary>
        /// <param name="status"></param>
        /// <param name="headerInfo"></param>
        public GetHeaderInformationResult(Status status, DdHeaderInformation headerInfo)
        {
            // Both properties have private setters, so these assignments are the only place their
            // values are set.
            Status = status;
            HeaderInfo = headerInfo;
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The device DD header information
        /// </summary>
        public DdHeaderInformation HeaderInfo { get; private set; }
    }
}
