using System;
using System.Windows;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Common.LanguageResource;

namespace Velledex.DeviceScreens.ViewModel
{
	public class DeviceScreenProgressBarViewModel : DeviceScreenBaseViewModel, IDeviceScreenProgressBarViewModel
	{
		#region Fields

		/// <summary>
		/// The three z-order values are meant to stack in this order: closing overlay 100, progress
		/// view 50, idle busy overlay 1. Keep the progress view between the other two.
		/// </summary>
		private const int ZorderHighestValue = 100;
		private const int ZorderProgressBar = 50;
		private const int ZorderBusyOperation = 1;
		private const int CloseDelayMilliseconds = 1000;
		private string progressLabel;
		private string progressMessage;
		private string progressWindowTitle;
		private double progressBarValue;
		private string busyMessage;
		private int busyOperationZorder;
		private int progressZorder;
		private bool isBusy;
		private FastThreadSafeCollection<IDeviceScreenActionViewModel> deviceScreenActions;
		private Action windowClose;

		#endregion

		#region Constructor

		public DeviceScreenProgressBarViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceScreenAction cancelAction) : base(logger, errorHandler)
		{
			try
			{
				// sets the initial value of the Progress View ZOrder
				this.ProgressZorder = DeviceScreenProgressBarViewModel.ZorderProgressBar;

				//Set the initial value for Busy indicator
				this.IsBusy = false;
				// This starts below ProgressZorder, so a busy overlay here sits behind the
				// progress view until EndProgress raises it.
				this.BusyOperationZorder = DeviceScreenProgressBarViewModel.ZorderBusyOperation;
				this.BusyMessage = string.Empty;

				//Default initialization of the progress bar label as "Progress..."
				this.ProgressLabel = DeviceScreenResource.ProgressLabel;

				//Initial Device screen action
				this.DeviceScreenActions = new FastThreadSafeCollection<IDeviceScreenActionViewModel>();

				//Add the Cancel action to the collection if the passed cancel action is not null.
				if (cancelAction != null)
				{
					// The cancel action is wrapped once at construction. With a null cancelAction
					// the collection stays empty, so no cancel action is shown.
					DeviceScreenActionViewModel cancelActionViewModel = new DeviceScreenActionViewModel(this.Logger, this.ErrorHandler, cancelAction);
					this.DeviceScreenActions.AddItem(cancelActionViewModel);
				}
			}
			catch (Exception exception)
			{
				string errorMessage = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);

				this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, errorMessage, exception, ErrorDisposition.Critical, null, ErrorDisplayType.MessageWithDetails);
				// Any failure during construction is reported as fatal and rethrown, so no
				// half-built view model is returned.
				throw new Exception(this.ErrorHandler.ExceptionMessageReThrow, exception);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// The message indicating the data is busy.
		/// </summary>
		/// <value>A string containing the busy message.</value>
		public string BusyMessage
		{
			get
			{
				return this.busyMessage;
			}

			set
			{
				this.busyMessage = value;
				this.OnPropertyChanged("BusyMessage");
			}
		}

		/// <summary>
		/// Returns the ZOrder value to be used in Gateway Screen.
		/// </summary>
		/// <return>The ZOrder value to be used in Gateway Screen.</return>
		public int BusyOperationZorder
		{
			get
			{
				return this.busyOperationZorder;

			}
			set
			{
				this.busyOperationZorder = value;
				OnPropertyChanged("BusyOperationZorder");
			}
		}

		/// <summary>
		/// Returns the ZOrder value to be used in Gateway Screen.
		/// </summary>
		/// <return>The ZOrder value to be used in Gateway Screen.</return>
		public int ProgressZorder
		{
			get
			{
				return this.progressZorder;
			}
			set
			{
				this.progressZorder = value;
				OnPropertyChanged("ProgressZorder");
			}
		}

		/// <summary>
		/// The flag to indicate the busy established.
		/// </summary>
		/// <value>A string containing the busy flag.</value>
		public bool IsBusy
		{
			get
			{
				return this.isBusy;
			}

			set
			{
				this.isBusy = value;
				this.OnPropertyChanged("IsBusy");
			}
		}

		/// <summary>
		/// Returns the display name of the progress bar.
		/// </summary>
		/// <return>The display name of the progress bar.</return>
		public string ProgressLabel
		{
			get
			{
				return this.progressLabel;
			}
			set
			{
				this.progressLabel = value;
				this.OnPropertyChanged("ProgressLabel");
			}
		}

		/// <summary>
		/// The collection of Actions related to the "Download", “Upload” or “Alert” screen.
		/// </summary>
		/// <value>A collection of actions.</value>
		public FastThreadSafeCollection<IDeviceScreenActionViewModel> DeviceScreenActions
		{
			get
			{
				return this.deviceScreenActions;
			}

			// This setter raises no change notice, so a collection swapped in after binding is not
			// picked up by the view.
			set
			{
				this.deviceScreenActions = value;
			}
		}

		/// <summary>
		/// The window close method that will be called from DeviceScreenControl.
		/// This method will be defined in DeviceScreenControl and is being passed to the ViewModel
		/// as a property.
		/// </summary>
		/// <value>Window close method.</value>
		public Action WindowClose
		{
			get
			{
				return windowClose;
			}
			// This must be set before EndProgress is called. It is invoked one second later on the
			// UI dispatcher.
			set
			{
				windowClose = value;
			}
		}

		/// <summary>
		/// Gets or sets the progress bar value.
		/// </summary>
		/// <value> represents the values of progress bar
		/// <remarks> The progress bar will be shown 0 - 100 values.
		/// It can be increased by the activity subscribed for progressbar.</remarks>
		public double ProgressBarValue
		{
			get
			{
				return this.progressBarValue;
			}
			// Values are stored unclamped. Callers are expected to pass values in the 0 to 100
			// range the bar shows.
			set
			{
				this.progressBarValue = value;
				this.OnPropertyChanged("ProgressBarValue");
			}
		}

		/// <summary>
		/// Returns the display name of the progress window.
		/// </summary>
		/// <return>The display name of the progress window.</return>
		public string ProgressWindowTitle
		{
			get
			{
				return this.progressWindowTitle;
			}
			set
			{
				this.progressWindowTitle = value;
				this.OnPropertyChanged("ProgressWindowTitle");
			}
		}

		/// <summary>
		/// Gets or sets the progress bar message.
		/// </summary>
		/// <value> A string containing the progress bar message.
		/// <remarks>It can be changed by the based on the job subscribed for progress bar handling.</remarks>
		public string ProgressMessage
		{
			get
			{
				return this.progressMessage;
			}
			set
			{
				this.progressMessage = value;
				this.OnPropertyChanged("ProgressMessage");
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// This method updates the progress.
		/// </summary>
		/// <param name="label">represents a display pass as a argument from the activity</param>
		/// <param name="progress">represents the current count as a variable</param>
		public void UpdateProgress(string label, double progress) 
		{
            // This method updates the progress bar value and progress message during activites.
            //Based on the activity update the progress is updated
            this.ProgressBarValue = progress;       //Updates the Progress bar Value for as activities progress.
            // The value is set before the message, so bindings see the new percentage first.
            this.ProgressMessage = label;           //Updates the Progress bar contents to display the progress message.
		}

        /// <summary>
        /// This method updates the progress.
        /// </summary>
        /// <param name="label">represents a display pass as a argument from the activity</param>
        /// <param name="progress">represents the current count as a variable</param>
        public void EndProgress(string label, double progress)
        {
            //This method updates the progress bar value and progress message after completion of an activities.
            //Based on the activity update the progress is updated.
            this.ProgressBarValue = progress;       //Updates the Progress bar Value for as activities progress.
            this.ProgressMessage = label;           //Updates the Progress bar contents to display the progress message.

            // The overlay is switched on before the delayed close starts, so it is already showing
            // when the window is removed.
            this.IsBusy = true;
            // Raises the busy overlay from 1 to 100, above the progress view at 50, so the closing
            // notice covers the progress bar and its cancel action.
            this.BusyOperationZorder = ZorderHighestValue;
            this.BusyMessage = DeviceScreenResource.ProgressBarClosing;

            // This call is not awaited, so EndProgress returns at once. Calling EndProgress twice
            // schedules two closes.
            closeViewAsync();
        }

        /// <summary>
        /// This is async void, so EndProgress returns without waiting, and any exception raised
        /// here is not seen by the caller. The window closes about one second after EndProgress,
        /// with no way to cancel.
        /// </summary>
        private async void closeViewAsync()
        {
            // This one-second pause keeps the final message and the closing notice visible before
            // the window goes away.
            await Task.Delay(CloseDelayMilliseconds);

            // Marshals the close onto the UI thread, because the continuation after Task.Delay may
            // resume off it. If WindowClose is still null when this runs, BeginInvoke receives a
            // null delegate.
            await Application.Current.Dispatcher.BeginInvoke(this.WindowClose);
        }
        #endregion
    }
}
