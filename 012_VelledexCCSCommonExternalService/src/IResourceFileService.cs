/*
 * Declares resource file and image lookups keyed by SystemId.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces
{
    public interface IResourceFileService
    {
        GetResourceFileResult GetResourceFile(SystemId systemId);
        GetResourceImageResult GetResourceImageData(SystemId systemId, string path);
        /// <summary>
        /// Reports success through its bool return and hands back the path through the out
        /// parameter.
        /// </summary>
        bool TryGetDeviceIconImagePath(SystemId systemId, out string imagePath);
    }
}
