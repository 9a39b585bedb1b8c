/*
 * Runs each source's init and refresh actions for a chart and steps ComplexItemActionState through
 * its phases. Initialization runs the init actions, clears the error state, and then picks one of
 * three paths: leave refreshes pending when every source has refresh actions, or wait for init
 * completion, reload data and do an initial refresh, or just reload data. A refresh stops the
 * timer and runs the sources' refresh actions, waiting only if one succeeded. It then adds data
 * points and clears IsRefreshActionRunning under RefreshActionLock before restarting the timer.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using SciChart.Core.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;


namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
	public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel
	{
		#region Private Methods
		private async Task InitializeSourceAsync()
		{
			if (InitialSourceList != null && InitialSourceList.Count > 0)
			{
				this.ComplexItemActionState = ComplexItemActionState.InitActionRunning;
				foreach (ISourceViewModel item in InitialSourceList.ToList())
				{
					// Sources without init actions are skipped, and one successful source is
					// enough to set _isInitActionExecuted; a later failure does not clear it.
					if (item.InitActionListData != null && Enumerable.Any<IUidAction>(item.InitActionListData))
					{
						Status status = await ((ISourceActionsHandler)item).InvokeInitActionsAsync(this.Label);

						if (status.IsSuccessful)
						{
							_isInitActionExecuted = true;
						}
					}
				}
				this.SetErrorState(ErrorState.NoError, true);

				// True only when every source has at least one refresh action. With three sources
				// where one has a null or empty list, this is false.
				_allSourcesHaveRefreshActions = !Enumerable.Any<ISourceViewModel>(this.InitialSourceList.ToList(), item => item.RefreshActionListData == null || !item.RefreshActionListData.Any());
				if (_allSourcesHaveRefreshActions)
				{
					this.ComplexItemActionState = ComplexItemActionState.RefreshActionsPending;
				}
				else if (_isInitActionExecuted)
				{
					await WaitForInitActionCompletionAsync();
					await UpdateSourceDataAsync();
					await InvokeRefreshActionsAsync(true);
				}
				else
				{
					await UpdateSourceDataAsync();
					this.ComplexItemActionState = ComplexItemActionState.NoActionRunning;
				}
			}
		}


		public override async Task InvokeRefreshActionsAsync(bool isInitialRefreshAction = false)
		{
			// Reset so that it reflects only successes in this pass.
			this.IsRefreshAction = false;
			if (this.InitialSourceList != null && this.InitialSourceList.Count > 0)
			{
				// The timer stays stopped while actions run and is restarted only after data
				// points are added.
				StopTimer();
				foreach (ISourceViewModel item in this.InitialSourceList.ToList())
				{
					if (item.RefreshActionListData != null && Enumerable.Any<IUidAction>(item.RefreshActionListData))
					{
						this.HasRefreshActions = true;
						if (isInitialRefreshAction)
						{
							this.ComplexItemActionState = ComplexItemActionState.RefreshActionRunning;
						}
						Status status = await ((ISourceActionsHandler)item).InvokeRefreshActionsAsync(this.Label);
						if (status.IsSuccessful)
						{
							this.IsRefreshAction = true;
						}
					}
				}
				if (this.IsRefreshAction)
				{
					await WaitForRefreshActionCompletionAsync();
				}
				this.ComplexItemActionState = ComplexItemActionState.NoActionRunning;
				OnTickAddDataPoints();
				lock (RefreshActionLock)
				{
					this.IsRefreshActionRunning = false;
				}
				StartTimer();
			}
		}
		#endregion
	}
}
