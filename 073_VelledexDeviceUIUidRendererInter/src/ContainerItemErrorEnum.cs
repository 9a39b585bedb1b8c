/*
 * Error codes for container items, in blocks of a hundred per container kind, from page at 800 up
 * to top level at 1300. In each block the last digit marks the failure: 0 undefined, 1 loading
 * content, 2 subscription. The page block also has 803 for an error on the page itself.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ContainerItemErrorEnum
    {
        NoError = 0,
        ErrorPageUndefined = 800,
        ErrorPageLoadingContent = 801,
        ErrorPageSubscription = 802,
        ErrorOnPage = 803,
        ErrorWindowUndefined = 900,
        ErrorWindowLoadingContent = 901,
        ErrorWindowSubscription = 902,
        ErrorDialogUndefined = 1000,
        ErrorDialogLoadingContent = 1001,
        ErrorDialogSubscription = 1002,
        ErrorEditDisplayUndefined = 1100,
        ErrorEditDisplayLoadingContent = 1101,
        ErrorEditDisplaySubscription = 1102,
        ErrorGroupUndefined = 1200,
        ErrorGroupLoadingContent = 1201,
        ErrorGroupSubscription = 1202,
        ErrorMenuUndefined = 1200,
        ErrorMenuLoadingContent = 1201,
        ErrorMenuSubscription = 1202,
        ErrorTopLevelUndefined = 1300,
        ErrorTopLevelLoadingContent = 1301,
        ErrorTopLevelSubscription = 1302
    }
}
