/*
 * Holds string constants used as category prefixes for log events, each equal to its own name.
 * Because they are const, they can be used in switch cases and attribute arguments.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Log event prefixes
    /// </summary>
    public class DeviceScreensLogCategories
    {
        public const string UidRenderer = "UidRenderer";
        public const string DeviceScreen = "DeviceScreen";
        public const string PageContainerCompare = "PageContainerCompare";
        public const string MethodInterpreterClient = "MethodInterpreterClient";
        public const string BulkEditUidRenderer = "BulkEditUidRenderer";
    }
}
