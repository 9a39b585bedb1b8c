/*
 * Loading error categories; Empty is 0 and is therefore the default value.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum OperationLoadingErrorType : int
    {
        Empty,
        CCS,
        Other
    }
}
