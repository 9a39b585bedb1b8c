/*
 * Test doubles for the compare screen. A logger keeps every entry in memory for later assertions.
 * A row type completes its comparison on a pool thread and reports equal, unequal or unreadable
 * from a nullable flag. A container type answers by running a fresh container comparer over the
 * rows it is given. The container is itself a row, so containers can nest, and a failure inside
 * one comes back as the container's own result.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Common.Data;
using Velledex.DeviceUI.Compare.Common.ViewModels;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Compare.Tests
{
    /// <summary>
    /// ShouldLog accepts every entry, so all logging reaches the queue.
    /// </summary>
    internal sealed class ListLogger : ILogger
    {
        /// <summary>
        /// A concurrent queue, because rows log from thread-pool threads while a comparison runs.
        /// </summary>
        public readonly ConcurrentQueue<LogEntry> Entries = new ConcurrentQueue<LogEntry>();
        public bool ShouldLog(LogEntry entry) => true;
        public void Log(LogEntry entry) => Entries.Enqueue(entry);
        /// <summary>
        /// Only the entry is stored; format and args are not kept, so assertions can see nothing
        /// but the entry's own message.
        /// </summary>
        public void LogFormat(LogEntry entry, string format, params object[] args) => Entries.Enqueue(entry);
    }

    /// <summary>A row of the compare screen on 069's CompareViewModel whose sides are equal or not (or whose read fails).</summary>
    internal class CompareItem : CompareViewModel
    {
        /// <summary>Whether the two sides are equal (null: the value can't be read).</summary>
        public bool? Equal;

        /// <summary>
        /// The first base argument is passed as null; every other collaborator these tests need is
        /// the logger.
        /// </summary>
        public CompareItem(string label, uint index, bool? equal, ILogger logger) : base(null, logger)
        {
            Label = label;
            Index = index;
            Equal = equal;
        }

        /// <summary>
        /// Filled only by OnErrorNotify, so it holds what child rows have passed up to this row as
        /// their parent.
        /// </summary>
        public readonly List<ErrorState> Notified = new List<ErrorState>();

        public override Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync()
        {
            // Task.Run plus a 10 ms delay makes every comparison complete asynchronously on the
            // pool, so callers cannot depend on rows finishing in the order they were started.
            return Task.Run(async () =>
            {
                await Task.Delay(10).ConfigureAwait(false);
                if (Equal == null)
                {
                    // On an unreadable value IsLeftEqualToRight is left as it was, and the result
                    // carries an error status with null data.
                    return new CompareSingleResult<ICompareEqualityResult>(new Status(null, StatusType.Error, false), null);
                }
                // The row's own flag is set before the result is returned, so anyone reading the
                // row afterwards sees the same answer as the result.
                IsLeftEqualToRight = Equal.Value;
                // A plain row has no children, so the result's list of differing items is always
                // empty.
                return new CompareSingleResult<ICompareEqualityResult>(new Status(null, StatusType.Successful, true), new CompareEqualityResult(Equal.Value, new ICompareViewModel[0]));
            });
        }

        /// <summary>
        /// Exposes the protected SetErrorState so tests can drive state changes directly.
        /// </summary>
        public void Change(ErrorState state) => SetErrorState(state);

        public override Task CopyToLeftAsync() => Task.CompletedTask;
        public override Task CopyToRightAsync() => Task.CompletedTask;
        public override Task<Status> InitializeDataAsync() => Task.FromResult(new Status(null, StatusType.Successful, true));
        public override Task<Status> InitiateSubscriptionAsync() => Task.FromResult(new Status(null, StatusType.Successful, true));
        public override Task<Status> UnsubscribeAsync() => Task.FromResult(new Status(null, StatusType.Successful, true));
        /// <summary>
        /// Appends every state passed in, duplicates included, so a test can count how many
        /// notifications arrived.
        /// </summary>
        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T source) => Notified.AddRange(errorStates);
    }

    /// <summary>A container row: its sides differ when any of its items differ.</summary>
    internal sealed class ContainerItem : CompareItem, IContainerCompareViewModel
    {
        /// <summary>
        /// Passing true as Equal means the inherited parameterless comparison would always report
        /// equal; only the overload below looks at the inner rows.
        /// </summary>
        public ContainerItem(string label, uint index, ILogger logger, params ICompareViewModel[] items) : base(label, index, true, logger)
        {
            // The rows passed in are copied into ItemList in argument order.
            ItemList = new ItemCollection<ICompareViewModel>();
            foreach (var item in items) ItemList.Add(item);
        }

        public ItemCollection<ICompareViewModel> ItemList { get; set; }
        public ObservableCollection<ICompareViewModel> ItemsWithDifferentValues { get; } = new ObservableCollection<ICompareViewModel>();
        /// <summary>
        /// Counts ItemsWithDifferentValues, which nothing in this type adds to, so it stays 0 here.
        /// </summary>
        public int NumberOfDifferentItems => ItemsWithDifferentValues.Count;
        public bool IsModified => false;
        public Task<Status> PopulateItemsAsync() => Task.FromResult(new Status(null, StatusType.Successful, true));
        public ICompareItemEqualityChangeNotification CompareItemEqualityChangeNotification { get; set; }

        public override async Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(IEnumerable<ICompareViewModel> itemCollection)
        {
            // Each call creates a new comparer with this row's logger and compares exactly the
            // collection given, which may differ from ItemList.
            var result = await new Velledex.DeviceUI.Compare.Common.ContainerItemComparer(Logger).CompareItemsAsync(new ContainerItemComparerSpecifier(itemCollection));
            // The flag is updated only when data came back; after a failed inner comparison it
            // keeps its earlier value. The failed result itself is still returned unchanged.
            if (result.Data != null) IsLeftEqualToRight = result.Data.IsLeftEqualToRight;
            return result;
        }
    }
}
