/*
 * Pairs a status with an ImageData value, both set only by the constructor.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public class GetResourceImageResult
    {
        public Status.Status Status { get; private set; }
        /// <summary>
        /// Stored exactly as given, including null.
        /// </summary>
        public ImageData ImageData { get; private set; }
        public GetResourceImageResult(Status.Status status, ImageData imageData)
        {
            Status = status;
            ImageData = imageData;
        }
    }
}
