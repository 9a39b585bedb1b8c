using System;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A call back to notify the change in property (attribute) of an item.
    /// </summary>
    public interface INotifyValueChange : IDisposable
    {
        /// <summary>
        /// Callback set by the owner to be told of value changes; may be unset.
        /// </summary>
        INotifyValueChangeCallback NotifyValueChangeCallback { get; set; }
    }

    /// <summary>
    /// This class defines the interface for the notify value change callback.
    /// </summary>
    public interface INotifyValueChangeCallback
    {
        /// <summary>
        /// This callback will notify first the attribute view model with the data 
        /// and the data status so that the attribute view model can notify its components.
        /// </summary>
        void NotifyValueChange(string propertyName);
    }    
}
