/*
 * Runs the save and close steps of a device screen's save/cancel flow. Each method rejects data
 * whose operation doesn't match, sets the screen to a process state and Busy, sends a busy message
 * to the device screen host, then runs the work on a thread-pool task. Saving first checks whether
 * it may go ahead and reports the answer to the selection callback.
 */
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
	public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices, IDisposable, IMessengerMember
	{
		public async Task<bool> OpenService(ISaveCancelData saveCancelData)
		{
			if (saveCancelData.Operation != SaveCancelOperation.SaveChanges)
			{
				throw new InvalidDataException("saveCancelData is not of expected type!");
			}
			// Editing is locked before the check and is unlocked again only on the refused path.
			UpdateEditStatus(false);
			this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Saving);
			this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.StatusBusy);
			bool proceed = CanProceedWithSave(saveCancelData);
			this.deviceSelectionNotificationCallback?.SaveWillProceed(proceed);
			// This status is returned as the result whenever the save does not go ahead.
			Status status = new Status(null, StatusType.Error, false);
			if (!proceed)
			{
				// A refused save hands the screen back to the user, editable and Ready.
				UpdateEditStatus(true);
				this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);
			}
			else
			{
				this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
				this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);
				await Messenger.Send(MessengerName.DeviceScreenHost, MessageType.BusyMessage, DeviceScreenResource.Saving);
				// Task.Run keeps the synchronous save off the calling thread, and its Status
				// decides the returned bool.
				status = await Task.Run(() => SaveChanges(saveCancelData));
			}
			return status.IsSuccessful;
		}

		private async Task<Status> CloseService(ISaveCancelData saveCancelData)
		{
			if (saveCancelData.Operation != SaveCancelOperation.Close)
			{
				throw new InvalidDataException("saveCancelData is not of expected type!");
			}
			this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Closing);
			this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Closing);
			this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);
			await Messenger.Send(MessengerName.DeviceScreenHost, MessageType.BusyMessage, DeviceScreenResource.Closing);
			// Unlike OpenService, this returns the whole Status and does no proceed check.
			return await Task.Run(() => CloseChanges(saveCancelData));
		}
	}
}
