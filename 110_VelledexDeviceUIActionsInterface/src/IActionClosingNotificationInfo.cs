/*
 * Holds a closing callback and its State object, the same pair that
 * RegisterCloseNotificationCallback takes.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;

    using CCS.Common.Actions;

    public interface IActionClosingNotificationInfo : IDisposable
    {
        Action<ActionStateEnum, object> OnClosingCallback { get; }
        object State { get; }
    }
}
