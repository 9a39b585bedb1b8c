/*
 * A disposable button that pairs a label with an ICommand.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;

    using System.Windows.Input;

    public interface IButton : IDisposable
    {
        ICommand Command { get; }
        string Label { get; }
    }
}
