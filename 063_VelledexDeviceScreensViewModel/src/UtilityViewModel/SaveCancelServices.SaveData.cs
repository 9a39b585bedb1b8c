/*
 * Drives a save request on the device screen: it checks the operation, switches editing off and
 * shows a busy message, then validates with CanProceedWithSave. A valid request moves the screen
 * to the saving state, signals a busy indicator through the messenger and runs SaveChanges off the
 * calling thread. An invalid one turns editing back on and returns a default status.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceModel;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices
    {
        #region Methods

        public async Task<Status> SaveData(ISaveCancelData saveCancelData)
        {
            // Only the Save operation is accepted here; any other value throws
            // InvalidDataException before any screen state is touched.
            if (saveCancelData.Operation != SaveCancelOperation.SaveChanges) throw new InvalidDataException("saveCancelData is not of expected type!");
            // Editing is switched off before validation, and the invalid branch below switches it
            // back on.
            this.UpdateEditStatus(false);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.DeviceScreenCancelComplete);
            this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.StatusBusy);

            var isValidate = this.CanProceedWithSave(saveCancelData);
            // Returned unchanged when validation fails; a passing validation replaces it with the
            // result of SaveChanges.
            var status = new Status(null, StatusType.Server, false);
            if (isValidate)
            {
                this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
                this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Saving);
                await this.Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.BusyIndicator, DeviceScreenResource.Saving);
                // Task.Run moves SaveChanges onto the thread pool, and awaiting it makes its
                // result this method's return value.
                status = await Task.Run(async () => await this.SaveChanges(saveCancelData));
            }
            else
            {
                this.UpdateEditStatus(true);
                this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.DeviceScreenSaveComplete);
            }
            return status;
        }

        #endregion
    }
}
