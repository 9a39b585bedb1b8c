/*
 * Rebuilds a chart's sources from a published list of results by creating a view model for each
 * successful and valid source. The new view models are initialized and then subscribed in two
 * parallel passes, and each pass is awaited before the next one starts. Only then is the new list
 * assigned to SourceList, and the old list is disposed. Each step is recorded in a StringBuilder
 * and written as one log entry at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
	public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel, IMinMaxChangeCallback

	{
		#region Public Methods

		public async Task UpdateSourceList(List<SingleResult<IUidSource>> publishedList)
		{
			// A null list leaves the current SourceList untouched.
			if (publishedList == null)
				return;

			StringBuilder sb = new StringBuilder();
			int stepCount = 0;

			sb.Append("Updating source list for Chart: " + Label + " \n");

			var newSourceList = new SourceListViewModel();
			var list = SourceList != null ? SourceList.Count : 0;
			sb.Append(string.Format(
				
				"\n\tCurrent SourceList Count: {0} " +
				"\n\tPublished Sourcelist Count: {1}",
				list, publishedList.Count));
			
			sb.Append(string.Format("\n\n{0}. Creating VMs for the new SourceList.",++stepCount));
			// Results that failed, carry null data or report themselves invalid are skipped
			// without creating a view model.
			foreach (SingleResult<IUidSource> source in publishedList.ToList())
			{
				IUidSource dataSource = null;

				if (source.Status.IsSuccessful)
				{
					dataSource = source.Data;
				}

				if (dataSource != null)
				{
					if (dataSource.GetValidity().Data)
					{
						UidRendererServiceLocator.Instance.Logger.Log(new RendererLogEntry.ChartLogEntry("ChartViewModel: UpdateSourceList - CreateVM " + dataSource.GetLabel().Data, TraceEventType.Information));

						IItemViewModel item = null;

						try
						{
							item = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(dataSource);

							if (item != null)
							{
								item.IsReadOnly = IsReadOnly;
								item.View = View;
								((IItemErrorCallback)item).SetErrorNotificationCallback(this);
							}
						}
						catch (Exception ex)
						{
							RendererLogEntry.UidRendererLogEntry logEntry = new RendererLogEntry.UidRendererLogEntry("ChartViewModel: Cannot create VM.", TraceEventType.Error);
							logEntry.ExtendedProperties.Add("Exception", ex);
							Logger.Log(logEntry);
						}
						finally
						{
							// This runs even when the factory call or the setup after it throws.
							// An item that was returned before the exception is still added, while
							// a null or non-source item is dropped.
							var sourceVm = item as ISourceViewModel;
							if (sourceVm != null)
							{
								newSourceList.Add(sourceVm);
								if (sourceVm.VerticalAxis != null)
								{
									// Axis min/max changes are reported to the new list rather
									// than to this chart.
									sourceVm.VerticalAxis.MinMaxChangeCallback = newSourceList;
								}
							}
						}
					}
				}
			}

			sb.Append(string.Format("\n\n{0}. Initializing new Source lists", ++stepCount));
			// Initialize new source list before disposing of the old one
			_initTasks = new ConcurrentBag<Task>();
			Parallel.ForEach(newSourceList.OfType<IItemViewModelDataInitialization>().ToList(), SubscribeSourceInit);
			await Task.WhenAll(_initTasks).ConfigureAwait(false);

			sb.Append(string.Format("\n\n{0}. Subscribing new Source lists", ++stepCount));
			_initTasks = new ConcurrentBag<Task>();
			Parallel.ForEach(newSourceList.OfType<ISubscribable>().ToList(), SubscribeSource);
			await Task.WhenAll(_initTasks).ConfigureAwait(false);

			// The old list is kept so it can be disposed only after the new one is assigned, which
			// means SourceList never points at a disposed list.
			var sourceList = SourceList;

			sb.Append(string.Format("\n\n{0}. Assigning new Source lists. Count: {1}", ++stepCount, newSourceList.Count));
			SourceList = PostProcessSourceList(newSourceList);
			OnSourceListReplaced();

			sb.Append(string.Format("\n\n{0}. Disposing old Source. Count: {1}", ++stepCount, newSourceList.Count));
			if (sourceList != null)
			{
				sourceList.Dispose();
			}

			var entry = new RendererLogEntry.ChartLogEntry(sb.ToString(), TraceEventType.Information);
			Logger.Log(entry);
		}
		#endregion

		#region IChartViewModel Implementation

		protected async Task UpdateItemsMinMax()
		{
			// This returns early when there is no list or it is empty.
			if (SourceList == null || SourceList.Count <= 0)
				return;

			// A snapshot is iterated so that the sequential awaits stay unaffected if SourceList
			// is replaced meanwhile.
			foreach (var source in SourceList.ToList())
			{
				await source.UpdateSourceParameters();
			}
		}

		#endregion
	}
}
