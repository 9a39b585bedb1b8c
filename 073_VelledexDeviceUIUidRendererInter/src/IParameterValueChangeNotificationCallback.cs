/*
 * Told of a change to a parameter view model and whether an edit is in progress.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IParameterValueChangeNotificationCallback
    {
        void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress);
    }
}
