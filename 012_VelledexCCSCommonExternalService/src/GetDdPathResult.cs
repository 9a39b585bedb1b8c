/*
 * Pairs a status with a path string; both are set only by the constructor, which stores either
 * value as given without checks.
 */
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public class GetDdPathResult
    {
        public Status.Status Status { get; private set; }
        public string Path { get; private set; }
        public GetDdPathResult(Status.Status status, string path)
        {
            Status = status;
            Path = path;
        }
    }
}
