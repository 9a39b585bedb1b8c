using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel
{
    /// <summary>
    /// <para>The shell view model for the device screens.</para>
    /// </summary>
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        /// <summary>
        /// <para>Awaits the load operation without resuming on the captured context.</para>
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private async Task RunLoadAsync()
        {
            // ConfigureAwait(false) lets the rest of this method resume on a pool thread, so no
            // code may follow this await that touches WPF objects.
            await LoadAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// <para>Awaits the refresh operation.</para>
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private async Task RunRefreshAsync()
        {
            // This await resumes on the captured context, so work after RefreshAsync returns stays
            // on the UI thread when started from there.
            await RefreshAsync();
        }

        /// <summary>
        /// <para>Awaits the update operation.</para>
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private async Task RunUpdateAsync()
        {
            await UpdateAsync();
        }

        /// <summary>
        /// <para>
        /// Checks whether the device is connected and informs the user
        /// when the device information is unavailable.
        /// </para>
        /// </summary>
        /// <param name="connectionStatusService">The device connection status service.</param>
        /// <param name="systemId">The system id of the device.</param>
        /// <param name="callback">The callback used to display the message.</param>
        /// <returns>True when the device is connected; otherwise false.</returns>
        private static async Task<bool> IsDeviceConnectedAsync(
            IDeviceConnectionStatusServiceAdministrator connectionStatusService,
            SystemId systemId,
            IDeviceNodeSelectionCallback callback)
        {
            // The second argument is passed as true on every check made here; the result decides
            // whether device details are shown at all.
            var status = await connectionStatusService.GetDeviceConnectionStatus(systemId, true);
            // Any status other than Connected counts as unreachable, so those cases also fall
            // through to the error message.
            if (status == AmsDeviceConnectionStatus.Connected)
            {
                return true;
            }

            PopUpMessage popUp = new PopUpMessage()
            {
                Button = PopUpMessageButton.OK,
                MessageContent = DeviceScreenResource.DeviceInformationUnavailable,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Error
            };
            // The message is shown before returning false, so callers must not show a second
            // notice of their own.
            callback.DisplayMessage(popUp);
            return false;
        }
    }
}
