/*
 * Checks that a gauge chart's refresh keeps working after a tick fails. TestGauge builds from a
 * source list the way the trending tests do, and Tick calls the protected OnTick directly instead
 * of waiting on the timer. A parameter view model made by Renderer is published the value 42, and
 * a successful refresh logs it as "Source Primary value- 42". One test ticks before any sources
 * exist; the other makes the vertical axis's read fail for one tick. Both expect later ticks to
 * log the value again.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.CCS.Common.Data;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>
    /// The gauge chart polls its sources on each tick of its timer and logs their values for the
    /// refresh cycle.
    /// </summary>
    public class GaugeChartTests
    {
        private sealed class TestGauge : GaugeMeterChartViewModel
        {
            /// <summary>
            /// The host, logger and event aggregator are the Renderer's, so this gauge's log
            /// entries land in renderer.Logger.
            /// </summary>
            public TestGauge(Renderer renderer)
                : base(renderer.Host, new FakeChartNode(), renderer.Logger, null, renderer.Events, new NoLimits(), null)
            {
            }

            public Task BuildFrom(SourceListViewModel sources)
            {
                InitialSourceList = sources;
                return ProcessSourceListAsync();
            }

            public void Tick() => OnTick(this, null);

            public void Close() => Dispose();
        }

        /// <summary>
        /// A fake node that is also an IUidAxis, so that AxisViewModel accepts it and the test can
        /// make its reads fail through ReadFailure.
        /// </summary>
        private sealed class FakeAxisNode : FakeNode, IUidAxis
        {
            public FakeAxisNode() : base("Axis")
            {
            }
        }

        [Fact]
        public async Task TickBeforeTheSourcesAreBuiltDoesNotStopLaterRefreshes()
        {
            var renderer = new Renderer();
            var node = new FakeParameterNode("PV", "Primary value", VariableTypeEnum.Integer);
            var parameter = await renderer.CreateAsync<IntegerArithmeticParameterViewModel>(node);
            // The value is published before the gauge exists, so it is there when the first tick
            // after building polls the source.
            Renderer.Publish(parameter, node, 42);
            var gauge = new TestGauge(renderer);
            try
            {
                // This tick comes before any sources have been built.
                gauge.Tick();
                await gauge.BuildFrom(new SourceListViewModel { new FakeSource(true, parameter) });
                gauge.Tick();

                // The log is searched under a lock on its list, so the search does not race
                // entries added at the same time.
                lock (renderer.Logger.Entries)
                {
                    // The label "Primary value" is the node's second constructor argument.
                    Assert.Contains(renderer.Logger.Entries, entry => entry.Message.ToString().Contains("Source Primary value- 42"));
                }
            }
            finally
            {
                gauge.Close();
            }
        }

        [Fact]
        public async Task TickWhoseAxisReadFailsDoesNotStopLaterRefreshes()
        {
            var renderer = new Renderer();
            var node = new FakeParameterNode("PV", "Primary value", VariableTypeEnum.Integer);
            var parameter = await renderer.CreateAsync<IntegerArithmeticParameterViewModel>(node);
            Renderer.Publish(parameter, node, 42);
            var axisNode = new FakeAxisNode();
            var axis = new AxisViewModel(new AttributeViewModelFactoryRegistry(renderer.Logger), axisNode, renderer.Logger, renderer.Events);
            var gauge = new TestGauge(renderer);
            try
            {
                await gauge.BuildFrom(new SourceListViewModel { new FakeSource(true, parameter) { VerticalAxis = axis } });
                // The failure is set only after building, so only the tick's axis read fails.
                axisNode.ReadFailure = new TimeoutException();
                gauge.Tick();
                // The pause lets the failing refresh run before the failure is cleared.
                await Task.Delay(200);
                axisNode.ReadFailure = null;

                Assert.True(await Renderer.EventuallyAsync(() =>
                {
                    // It ticks on each check until a refresh logs the value, within the 30-second
                    // limit of EventuallyAsync.
                    gauge.Tick();
                    lock (renderer.Logger.Entries)
                    {
                        return renderer.Logger.Entries.Exists(entry => entry.Message.ToString().Contains("Source Primary value- 42"));
                    }
                }));
            }
            finally
            {
                gauge.Close();
            }
        }
    }
}
