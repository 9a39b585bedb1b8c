/*
 * Looks up a string resource by its key.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IResources
    {
        string GetString(string key);
    }
}
