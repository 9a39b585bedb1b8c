/*
 * Runs one save, save-and-exit, cancel, close or clear-alarm request for the device screen and
 * returns the resulting status. The two save operations first await Save and go on only when it
 * reports Ok. Every branch that proceeds follows the same order: set the busy flag, set the host's
 * process status and busy message, mark the screen Running, and broadcast an open-busy-window
 * message. It then runs that operation's command on the thread pool and returns the command's
 * status.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Actions;
using System.Runtime.CompilerServices;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices
    {

        #region Public Methods

        /// <summary>
        /// Chooses the branch by saveCancelData.Operation. A save whose validation fails returns an
        /// Error status without touching the host, the messenger or any command.
        /// </summary>
        public async Task<Status> Execute(ISaveCancelData saveCancelData)
        {
            // Each branch that does not throw assigns this, so the method returns whatever status
            // the chosen command or the Error path produced.
            Status finalStatus = null;
            switch (saveCancelData.Operation)
            {
                case SaveCancelOperation.SaveChanges:
                    {
                        // Save must return a non-null status, because StatusType is read from it
                        // directly.
                        Status status = await this.Save(saveCancelData);
                        if (string.Equals(status.StatusType, StatusType.Ok))
                        {
                            // Only SaveChanges raises the success notification, and it does so
                            // before the save command has actually run.
                            this.NotifySaveOperationSucceeded();
                            this.SetBusy(false);
                            // This overload takes a process-status value. The later call with
                            // DeviceScreenStatus.Running sets the overall screen state, so both
                            // kinds of status are updated.
                            this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.IsWaitingOnSave);
                            this.logicalHost.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
                            this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenStatus.Running);
                            await this.Messenger.Send(MessengerName.All, MessageType.OpenBusyWindow, DeviceScreenResource.Saving);
                            // Task.Run moves the possibly long command off the calling thread. The
                            // busy window broadcast just before it is therefore already open while
                            // the command works.
                            finalStatus = await Task.Run(() => this.saveCommand.Execute());
                        }
                        else
                        {
                            // No command runs here, and no busy window is opened.
                            finalStatus = new Status(StatusType.Error);
                        }
                    }
                    break;

                case SaveCancelOperation.SaveAndExit:
                    {
                        Status status = await this.Save(saveCancelData);
                        if (string.Equals(status.StatusType, StatusType.Ok))
                        {
                            this.SetBusy(false);
                            // This branch differs from SaveChanges only in recording
                            // IsWaitingOnSaveAndClose and in skipping the success notification.
                            this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.IsWaitingOnSaveAndClose);
                            this.logicalHost.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
                            this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenStatus.Running);
                            await this.Messenger.Send(MessengerName.All, MessageType.OpenBusyWindow, DeviceScreenResource.Saving);
                            finalStatus = await Task.Run(() => this.saveCommand.Execute());
                        }
                        else
                        {
                            finalStatus = new Status(StatusType.Error);
                        }
                    }
                    break;

                case SaveCancelOperation.CancelChanges:
                    {
                        // Cancel is the only branch that sets busy to true, and it needs no prior
                        // Save check.
                        this.SetBusy(true);
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.IsBusy);
                        this.logicalHost.UpdateBusyDeviceScreenMessage(DeviceScreenResource.RevertingParameters);
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenStatus.Running);
                        await this.Messenger.Send(MessengerName.All, MessageType.OpenBusyWindow, DeviceScreenResource.RevertingParameters);
                        finalStatus = await Task.Run(() => this.cancelCommand.Execute());
                    }
                    break;

                case SaveCancelOperation.Close:
                    {
                        this.SetBusy(false);
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Closing);
                        this.logicalHost.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Closing);
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenStatus.Running);
                        await this.Messenger.Send(MessengerName.All, MessageType.OpenBusyWindow, DeviceScreenResource.Closing);
                        finalStatus = await Task.Run(() => this.closeCommand.Execute());
                    }
                    break;

                case SaveCancelOperation.ClearAlarm:
                    {
                        this.SetBusy(false);
                        // Clearing an alarm reuses the reverting-parameters text for both the busy
                        // message and the broadcast.
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.IsClearing);
                        this.logicalHost.UpdateBusyDeviceScreenMessage(DeviceScreenResource.RevertingParameters);
                        this.logicalHost.UpdateDeviceScreenStatus(DeviceScreenStatus.Running);
                        await this.Messenger.Send(MessengerName.All, MessageType.OpenBusyWindow, DeviceScreenResource.RevertingParameters);
                        finalStatus = await Task.Run(() => this.clearAlarmCommand.Execute());
                    }
                    break;

                default:
                    // Any operation value outside the five handled cases, such as an undefined
                    // cast integer, throws instead of returning a status.
                    throw new InvalidDataException("saveCancelData is not of expected type!");
            }
            return finalStatus;
        }

        #endregion
    }
}
