/*
 * UID content view model that also hosts actions, carrying an action view model, a method window
 * title and icon, and a settable content view model.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using System.Windows.Media;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidActionContentViewModel : IUidContentViewModel, IActionHostServices
    {
        IActionViewModel DeviceScreenActionViewModel { get; set; }

        string MethodWindowTitle { get; set; }

        ImageSource WindowIcon { get; set; }

        IContent ViewModel { get; set; }
    }
}
