/*
 * Image item error codes, where zero means no error and errors use the 1300 range.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ImageItemErrorEnum : int
    {
        NoError = 0,
        ErrorImageUndefined = 1300,
        ErrorImageLoadingContent = 1301,
        ErrorImageSubscription = 1302,
    }
}
