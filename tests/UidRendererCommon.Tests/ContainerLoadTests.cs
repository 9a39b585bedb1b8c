/*
 * Builds a container view model over a node that offers nothing beyond the bare IUidBase type, and
 * checks by polling that its background load ends in the error state. It then checks that an error
 * change made afterwards reaches a parent callback on its own. Both tests wait in 10 ms steps for
 * up to 30 seconds, because the load runs off the test thread and the outcome can only be read
 * through State.
 */
using System.Diagnostics;
using System.Threading;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace UidRendererCommon.Tests
{
    /// <summary>A container loads its content in the background as soon as it is made.</summary>
    public class ContainerLoadTests
    {
        /// <summary>
        /// Wires the base view model to test doubles; the layout factory among them yields no
        /// manager.
        /// </summary>
        private sealed class TestContainer : ContainerViewModel
        {
            public TestContainer(IUidBase node)
                : base(node, new ListLogger(), new FakeActionService(), new NoLayouts(), new TestEventAggregator())
            {
            }
        }

        private sealed class NoLayouts : ILayoutManagerFactory
        {
            /// <summary>
            /// Returns null for every rule, so the container never gets a layout manager.
            /// </summary>
            public ILayoutManager<ILayoutItem> CreateLayoutManager(ILayoutRule layoutRule) => null;
        }

        [Fact]
        public void NodeWithoutLayoutContentEndsTheLoadInError()
        {
            var container = new TestContainer(new FakeChartNode());

            var watch = Stopwatch.StartNew();
            // The loop stops on the error state or after 30 seconds; if it times out, the
            // assertions below report a wrong state.
            while (container.State != ItemState.Error && watch.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(10);
            }

            Assert.Equal(ItemState.Error, container.State);
            Assert.Equal(ErrorState.ErrorLoading, container.ErrorState);
        }

        [Fact]
        public void ContainerWhoseOwnErrorChangesReportsOnlyTheNewOne()
        {
            var container = new TestContainer(new FakeChartNode());
            var watch = Stopwatch.StartNew();
            while (container.State != ItemState.Error && watch.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(10);
            }

            // The callback is set only after the load has failed, and ReportedErrors keeps just
            // the list from the last notification. Single therefore checks that this change
            // carried only the new state and not the earlier ErrorLoading as well.
            var parent = new ReportedErrors();
            container.SetErrorNotificationCallback(parent);
            container.SetErrorState(ErrorState.ErrorSubscribing);

            Assert.Equal(ErrorState.ErrorSubscribing, Assert.Single(parent.Last));
        }
    }
}
