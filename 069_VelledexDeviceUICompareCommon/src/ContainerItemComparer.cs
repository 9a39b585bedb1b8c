/*
 * Compares a batch of view models in parallel and folds their outcomes into one equality result
 * that lists the items whose values differ. CompareItemsAsync resets the shared counters and
 * lists, starts CompareItemAsync for every item, awaits them all, then builds the result under
 * parameterCompareLock. CompareItemAsync records differing items, counts failed plain items and
 * counts down the containers still pending. This state lives on the instance and is reset at the
 * start of each call.
 */
using Velledex.CCS.Common.Logging.Interfaces;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.Compare.Common
{
	using Velledex.CCS.Common.Status;
	using Velledex.DeviceUI.Compare.Common.Data;
	using Velledex.DeviceUI.Compare.Common.LogEntry;
	using Velledex.DeviceUI.Compare.Interfaces;
	using System.Collections.Generic;
	using System.Diagnostics;

	public class ContainerItemComparer : IContainerItemComparer
	{
		public ContainerItemComparer(ILogger logger)
		{
			if(logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}

			this.logger = logger;
		}

		public async Task<CompareSingleResult<ICompareEqualityResult>> CompareItemsAsync(ContainerItemComparerSpecifier specifier)
		{
			if(specifier?.CompareItemList == null)
			{
				throw new ArgumentNullException(nameof(specifier));
			}

			CompareSingleResult<ICompareEqualityResult> result = null;

			try
			{
				lock(this.parameterCompareLock)
				{
					this.failedItemsCount = 0;
					this.remainingComparisonResult = 0;

					this.compareContainerList.Clear();
					this.comparisonResultList.Clear();
				}

				lock(this.parameterCompareLock)
				{
					this.compareContainerList.AddRange(specifier.CompareItemList.OfType<IContainerCompareViewModel>().ToList());
					// Only containers are counted, so the countdown reaches zero once each
					// container has reported; five items with two containers start it at 2, and
					// plain items never change it.
					this.remainingComparisonResult = Convert.ToUInt32(this.compareContainerList.Count);
				}

				ConcurrentBag<Task> tasks = new ConcurrentBag<Task>();

				// Only the tasks are kept, and their result objects are discarded; each item's
				// outcome reaches this method through the shared lists and counters.
				Parallel.ForEach(specifier.CompareItemList.ToList(), (item) =>
				{
					tasks.Add(this.CompareItemAsync(item));
				});

				await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);

				lock(this.parameterCompareLock)
				{
					// If the countdown is not zero, neither branch runs and null is returned.
					if(this.remainingComparisonResult == 0)
					{
						// One failed plain item yields a status with a false third argument and no
						// data, even when other items differed.
						if(this.failedItemsCount > 0)
						{
							var status = new Status(null, StatusType.Successful, false);
							result = new CompareSingleResult<ICompareEqualityResult>(status: status, data: null);
						}
						else
						{
							if(this.comparisonResultList.Count > 0)
							{
								// Sort list by index
								this.comparisonResultList = this.comparisonResultList.OrderBy(item => item?.Index).ToList();
							}

							var status = new Status(null, StatusType.Successful, true);
							// The result is equal only when no item was recorded as differing.
							bool isEqual = this.comparisonResultList.Count == 0;
							result = new CompareSingleResult<ICompareEqualityResult>(status: status, data: new CompareEqualityResult(isLeftEqualToRight: isEqual, itemsWithDifferentValues: this.comparisonResultList.ToList()));
						}
					}
				}
			}
			catch(Exception ex)
			{
				CompareContainerLogEntry entry = new CompareContainerLogEntry("An exception occurred while comparing items!",
							new List<string>() { "CompareItemsAsync()" }, TraceEventType.Error);

				entry.ExtendedProperties.Add("Exception", ex);

				this.logger.Log(entry);

				// Exceptions from the batch, including one an item task rethrows through
				// Task.WhenAll, are logged and mapped to the same no-data result used for failed
				// items.
				var status = new Status(null, StatusType.Successful, false);
				result = new CompareSingleResult<ICompareEqualityResult>(status: status, data: null);
			}

			return result;
		}

		private async Task<CompareSingleResult<ICompareEqualityResult>> CompareItemAsync(ICompareViewModel item)
		{
			CompareSingleResult<ICompareEqualityResult> result = null;

			if(item is IContainerCompareViewModel)
			{
				var container = item as IContainerCompareViewModel;

				if(container.ItemList != null)
				{
					// A container with a null ItemList leaves result null, so it is neither
					// recorded as differing nor counted as failed, yet it still counts down.
					result = await item.CompareValuesAsync(container.ItemList);
				}

				lock(this.parameterCompareLock)
				{
					// Failed container comparisons never raise failedItemsCount; only plain items
					// do.
					if(result != null && result.Status != null && result.Status.IsSuccessful && !result.Data.IsLeftEqualToRight)
					{
						this.comparisonResultList.Add(container);
					}

					this.remainingComparisonResult -= 1;

					// The container that brings the count to zero also builds the aggregate
					// result, but the caller ignores it and builds the same result again.
					if(this.remainingComparisonResult == 0)
					{
						if(this.failedItemsCount > 0)
						{
							result = new CompareSingleResult<ICompareEqualityResult>(status: new Status(null, StatusType.Successful, false), data: null);
						}
						else
						{
							if(this.comparisonResultList.Count > 0)
							{
								// Sort list by index
								this.comparisonResultList = this.comparisonResultList.OrderBy(viewModel => viewModel.Index).ToList();
							}

							var status = new Status(null, StatusType.Successful, true);
							bool isEqual = this.comparisonResultList.Count == 0;
							result = new CompareSingleResult<ICompareEqualityResult>(status: status, data: new CompareEqualityResult(isLeftEqualToRight: isEqual, itemsWithDifferentValues: this.comparisonResultList.ToList()));
						}
					}
				}

				return result;
			}

			result = await item.CompareValuesAsync();

			if(!result.Status.IsSuccessful)
			{
				lock(this.parameterCompareLock)
				{
					this.failedItemsCount += 1;
				}

				var entry = new CompareContainerLogEntry($"CompareValue for parameter {item.Label}", new List<string>() { "CompareItemsAsync()" }, TraceEventType.Error);
				entry.ExtendedProperties.Add("Status", result.Status);

				this.logger.Log(entry);
			}
			else if(!result.Data.IsLeftEqualToRight)
			{
				lock(this.parameterCompareLock)
				{
					this.comparisonResultList.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// Guards both counters and both lists, which item tasks update concurrently.
		/// </summary>
		private readonly object parameterCompareLock = new object();

		private List<IContainerCompareViewModel> compareContainerList = new List<IContainerCompareViewModel>();

		private readonly ILogger logger;

		private uint remainingComparisonResult;

		private uint failedItemsCount;

		private List<ICompareViewModel> comparisonResultList = new List<ICompareViewModel>();
	}
}
