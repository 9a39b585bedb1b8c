namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Called with the parameter whose value changed.
    /// </summary>
    public interface IDataPointParameterValueChangedCallback
    {
        /// <summary>
        /// Notification call back when the value of a parameter has changed
        /// </summary>
        /// <param name="parameter">the changed parameter</param>
        void NotifyValueChanged(IParameterViewModel parameter);
    }
}
