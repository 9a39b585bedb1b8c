/*
 * Holds the two callbacks that report parameter changes: one for value changes and one for
 * data-point value changes.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IParameterChangeNotification
    {
        IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        IDataPointParameterValueChangedCallback DataPointParameterValueChangedCallback { get; set; }
    }
}
