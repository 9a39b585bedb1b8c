/*
 * Tests for the comparer that collects the rows whose two sides differ, using the test rows from
 * Items.cs. Each row reports equal, unequal or unreadable after a short delay on the thread pool,
 * so the comparisons finish in no fixed order. The tests pin down four things: the result is
 * sorted by Index; a container counts by its inner rows; a reused comparer starts clean; and a
 * failed plain row fails the whole comparison while a failed container is only dropped. A second
 * class checks how error states reach a parent and how a layout rule sets an item's size bounds.
 */
using System.Linq;
using System.Threading.Tasks;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace Compare.Tests
{
    public class ContainerItemComparerTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test starts with its own empty
        /// log.
        /// </summary>
        private readonly ListLogger logger = new ListLogger();

        [Fact]
        public async Task CompareItems_finds_the_items_whose_sides_differ_ordered_by_index()
        {
            // The rows are passed out of index order (3, 1, 2, 0, 4), so the expected list can
            // only come out as group, p1, p3 if the comparer sorts by Index rather than keeping
            // input or completion order.
            var p3 = new CompareItem("p3", 3, false, logger);
            var p1 = new CompareItem("p1", 1, false, logger);
            var p2 = new CompareItem("p2", 2, true, logger);
            // A container is built with its own Equal set to true, so only its inner row can make
            // it differ: here the unequal inner row puts "group" in the result, while "equal
            // group" stays out.
            var group = new ContainerItem("group", 0, logger, new CompareItem("inner", 0, false, logger));
            var equalGroup = new ContainerItem("equal group", 4, logger, new CompareItem("inner", 0, true, logger));

            var result = await new ContainerItemComparer(logger).CompareItemsAsync(
                new ContainerItemComparerSpecifier(new ICompareViewModel[] { p3, p1, p2, group, equalGroup }));

            Assert.True(result.Status.IsSuccessful);
            Assert.False(result.Data.IsLeftEqualToRight);
            Assert.Equal(new ICompareViewModel[] { group, p1, p3 }, result.Data.ItemsWithDifferentValues.ToArray());
        }

        [Fact]
        public async Task CompareItems_with_all_sides_equal_is_equal_and_a_reused_comparer_forgets_earlier_differences()
        {
            var comparer = new ContainerItemComparer(logger);
            // This first pass leaves a difference ("a") behind on the comparer; the second pass
            // must not report it.
            await comparer.CompareItemsAsync(new ContainerItemComparerSpecifier(new ICompareViewModel[] { new CompareItem("a", 0, false, logger) }));

            // Every row here is equal, the container's inner row included, so the only way to get
            // a non-empty list would be state carried over from the call above.
            var result = await comparer.CompareItemsAsync(new ContainerItemComparerSpecifier(new ICompareViewModel[]
            {
                new CompareItem("b", 0, true, logger),
                new ContainerItem("group", 1, logger, new CompareItem("inner", 0, true, logger)),
            }));

            Assert.True(result.Status.IsSuccessful);
            Assert.True(result.Data.IsLeftEqualToRight);
            Assert.Empty(result.Data.ItemsWithDifferentValues);
        }

        [Fact]
        public async Task A_failed_item_makes_the_comparison_unsuccessful_and_is_logged_but_a_failed_container_is_only_left_out()
        {
            var result = await new ContainerItemComparer(logger).CompareItemsAsync(new ContainerItemComparerSpecifier(new ICompareViewModel[]
            {
                new CompareItem("unreadable", 0, null, logger),
                new CompareItem("different", 1, false, logger),
            }));

            Assert.False(result.Status.IsSuccessful);
            Assert.Null(result.Data);
            // The log is searched for the failing row's label, so the comparer's log entry must
            // name that row.
            Assert.Contains(logger.Entries, e => ((string)e.Message).Contains("unreadable"));

            // The same unreadable row, now inside a container, fails only the container's own
            // nested comparison. The outer result is expected to stay successful and simply leave
            // the container out.
            var withFailedGroup = await new ContainerItemComparer(logger).CompareItemsAsync(new ContainerItemComparerSpecifier(new ICompareViewModel[]
            {
                new ContainerItem("group", 0, logger, new CompareItem("unreadable", 0, null, logger)),
                new CompareItem("different", 1, false, logger),
            }));

            Assert.True(withFailedGroup.Status.IsSuccessful);
            Assert.Equal(new[] { "different" }, withFailedGroup.Data.ItemsWithDifferentValues.Select(i => i.Label).ToArray());
        }
    }

    public class CompareViewModelTests
    {
        [Fact]
        public void Error_states_reach_the_parent_only_on_a_change_and_the_first_callback_stays()
        {
            var item = new CompareItem("p", 0, true, new ListLogger());
            var parent = new CompareItem("group", 0, true, new ListLogger());
            // The second registration below goes to a different parent. Because the first parent
            // still receives the notifications, a later callback does not replace the first one.
            item.SetErrorNotificationCallback(parent);
            item.SetErrorNotificationCallback(new CompareItem("other", 1, true, new ListLogger()));

            item.Change(ErrorState.ErrorReading);
            // The repeated ErrorReading is not expected to reach the parent again: only changes of
            // state are passed on, so the parent sees two entries for three calls.
            item.Change(ErrorState.ErrorReading);
            item.Change(ErrorState.NoError);

            Assert.Equal(new[] { ErrorState.ErrorReading, ErrorState.NoError }, parent.Notified.ToArray());
            Assert.Equal(ErrorState.NoError, item.ErrorState);
        }

        [Fact]
        public void A_layout_rule_sizes_the_item_by_its_spans()
        {
            var item = new CompareItem("p", 0, true, new ListLogger());
            var rule = new Velledex.DeviceUI.UidRenderer.Common.LayoutRules.CyvovanLayoutRule();

            // Setting the rule alone is expected to set all three bounds; nothing else is called
            // on the item.
            item.LayoutRule = rule;

            Assert.Equal((uint)rule.MinimumFieldHeight, item.MinHeight);
            // The expected maximum is derived from the item's minimum height, so it scales with
            // the rule's minimum field height by the span multiplier, converted to uint.
            Assert.Equal(System.Convert.ToUInt32(item.MinHeight * rule.MaximumSpanMultiplier), item.MaxHeight);
            Assert.Equal((uint)rule.MinimumColumnWidthSpan, item.MinWidth);
        }
    }
}
