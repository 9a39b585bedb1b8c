/*
 * Marks a container's current load or save step; Default is -1, outside the others.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ContainerOperation
    {
        Default = -1,
        Loading = 0,
        LoadingError = 1,
        Saving = 2,
        SavingError = 3,
    };
}
