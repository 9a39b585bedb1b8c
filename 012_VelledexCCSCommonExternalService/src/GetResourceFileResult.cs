/*
 * Pairs a status with a file string, both set only by the constructor and stored without checks.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public class GetResourceFileResult
    {
        public Status.Status Status { get; private set; }
        public string File { get; private set; }
        public GetResourceFileResult(Status.Status status, string file)
        {
            Status = status;
            File = file;
        }
    }
}
