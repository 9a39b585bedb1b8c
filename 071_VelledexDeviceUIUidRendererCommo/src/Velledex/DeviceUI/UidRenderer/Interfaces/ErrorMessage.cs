using Velledex.DeviceUI.UidRenderer.Resources;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The renderer's error texts looked up by key (an <see cref="ErrorState"/> name, for one),
    /// from the renderer's error messages resource.
    /// </summary>
    public class ErrorMessage : IResources
    {
        /// <summary>The text of the key, or null when the resource has none.</summary>
        public string GetString(string key)
        {
            return ErrorMessages.ResourceManager.GetString(key, ErrorMessages.Culture);
        }
    }
}
