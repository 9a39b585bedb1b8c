/*
 * Error codes for complex items, one block of a hundred per kind: chart 500, graph 600, grid 700.
 * In each block the last digit means 0 undefined, 1 loading content, 2 subscription.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public enum ComplexItemErrorEnum
    {
        NoError = 0,
        ErrorChartUndefined = 500,
        ErrorChartLoadingContent = 501,
        ErrorChartSubscription = 502,
        ErrorGraphUndefined = 600,
        ErrorGraphLoadingContent = 601,
        ErrorGraphSubscription = 602,
        ErrorGridUndefined = 700,
        ErrorGridLoadingContent = 701,
        ErrorGridSubscription = 702
    }
}
