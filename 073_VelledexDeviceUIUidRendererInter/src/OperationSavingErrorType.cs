/*
 * Saving error categories; CCS is 0 and is therefore the default value.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum OperationSavingErrorType : int
    {
        CCS,
        Other
    }
}
