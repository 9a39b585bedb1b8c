#region Using Clauses

using Velledex.DeviceScreens.Interfaces;

using Velledex.Utilities.Common.Events;

#endregion

/// <summary>
/// CompositePresentationEvent carrying a device menu.
/// </summary>
internal class DeviceMenuPresentationEvent : CompositePresentationEvent<DeviceMenu>
{
}
