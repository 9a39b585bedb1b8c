namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface for a resource file reader, that uses String Keys to access the String Resource.
    /// </summary>
    public interface IResources
    {
        /// <summary>
        /// This method returns a localized string for a key.
        /// </summary>
        string GetString(string key);
    }
}
