using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the InvalidateParameterCache method on an IConfigurationClient
    /// </summary>
    public class InvalidateParameterCacheResult
    {
        /// <summary>
        /// The return code for this method. 
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// The status is the only content, and it is stored without a null check.
        /// </summary>
        public InvalidateParameterCacheResult(Status status)
        {
            this.Status = status;
        }
    }
}
