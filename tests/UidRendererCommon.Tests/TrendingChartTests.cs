/*
 * Checks how a trending chart builds its series, skips exit actions and reports errors.
 * StartRenderer must configure the static UidRendererServiceLocator before any chart exists, and
 * every test calls it before constructing one. TestTrendingChart exposes the protected steps:
 * BuildFrom sets the initial source list and processes it, and Close disposes. A source flagged
 * true feeds data series, while one flagged false feeds limit series. A value that is not a number
 * leaves the chart in a read error with nothing built. Each test closes its chart in a finally
 * block so its resources are released even when an assertion fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace UidRendererCommon.Tests
{
    /// <summary>
    /// A trending chart builds one series per parameter of its sources from their current
    /// values (the polling that appends further points each tick is the strip, scope and sweep
    /// charts' own, in the implementations part).
    /// </summary>
    public class TrendingChartTests
    {
        private sealed class TestTrendingChart : TrendingChartViewModel
        {
            public TestTrendingChart(ListLogger logger)
                : base(new FakeActionService(), new FakeChartNode(), logger, new TestEventAggregator(), new NoLimits(), null)
            {
            }

            public Task BuildFrom(SourceListViewModel sources)
            {
                // The initial list must be set first, because ProcessSourceListAsync builds from
                // it.
                InitialSourceList = sources;
                return ProcessSourceListAsync();
            }

            public void Close() => Dispose();

            protected override void UpdateVisibleRange()
            {
            }
        }

        /// <summary>
        /// Both registries return null, so these tests create no chart or waveform items.
        /// </summary>
        private sealed class NoCharts : IChartViewModelFactoryRegistry
        {
            public IItemViewModelFactory<IUidChart> GetItemViewModelFactoryFromModel(ChartTypeEnum chartType) => null;

            public IItemViewModel CreateViewModel(IUidChart uidChartModel) => null;
        }

        private sealed class NoWaveforms : IWaveformViewModelFactoryRegistry
        {
            public IItemViewModel CreateViewModel(IUidBaseWaveform uidChartModel) => null;
        }

        private sealed class FixedSize : ISizeFormatter<ushort, ushort, HeightAndWidthEnum>
        {
            /// <summary>
            /// Every size maps to 1 by 1.
            /// </summary>
            public Tuple<ushort, ushort> GetSize(HeightAndWidthEnum size) => Tuple.Create((ushort)1, (ushort)1);
        }

        private static ListLogger StartRenderer()
        {
            var logger = new ListLogger();
            var parameters = new ParameterItemViewModelFactoryRegistry(logger);
            UidRendererServiceLocator.Initialize(
                new MainItemViewModelFactory(new ItemViewModelFactoryRegistry(logger), new NoCharts(), new NoWaveforms(), parameters, logger),
                new ParameterViewModelFactory(logger, parameters),
                new FixedSize(),
                false,
                logger);
            return logger;
        }

        private static TestParameterViewModel Parameter(string name, object value, ListLogger logger)
        {
            // The node takes the same text as both of its names, and the device value is set
            // before the parameter is added to a source.
            var parameter = new TestParameterViewModel(new FakeParameterNode(name, name), new FakeActionService(), logger, new TestEventAggregator());
            parameter.TakeDeviceValue(value);
            return parameter;
        }

        [Fact]
        public async Task EachParameterOfTheSourcesStartsItsSeriesWithItsValue()
        {
            var logger = StartRenderer();
            var chart = new TestTrendingChart(logger);
            var sources = new SourceListViewModel
            {
                new FakeSource(true, Parameter("PV", 1.5, logger), Parameter("SV", 2.5f, logger)),
                new FakeSource(false, Parameter("HI_LIM", 10, logger)),
            };

            var changed = new System.Collections.Generic.List<string>();
            // The handler is attached before building so the notifications raised while building
            // are recorded.
            chart.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            await chart.BuildFrom(sources);
            try
            {
                // The bound view learns of the new series and axis.
                Assert.Contains(nameof(chart.SeriesCollection), changed);
                Assert.Contains(nameof(chart.HorizontalAxis), changed);
                Assert.Same(sources, chart.SourceList);
                Assert.Equal(3, chart.SeriesCollection.Count);
                Assert.Equal(new[] { 1.5, 2.5 }, chart.SeriesCollection.Take(2).Select(s => s.DataSeries.YValues.Single()));
                Assert.False(chart.SeriesCollection[2].DataSeries.HasValues);
                Assert.Equal(10.0, chart.SeriesCollection[2].DataSeriesLimit.YValues.Single());
                // The horizontal axis spans Length milliseconds from Min, and every starting point
                // lies at or after Min.
                Assert.Equal(chart.HorizontalAxis.Min.AddMilliseconds(chart.Length), chart.HorizontalAxis.Max);
                Assert.True(chart.SeriesCollection.All(s => s.DataSeries.XValues.All(x => x >= chart.HorizontalAxis.Min)));
            }
            finally
            {
                chart.Close();
            }
        }

        [Fact]
        public async Task ExitActionsAfterAbortedInitActionsAreSkipped()
        {
            // With the init actions marked aborted, invoking the exit actions must leave that
            // state unchanged, because they are skipped.
            var chart = new TestTrendingChart(StartRenderer()) { ComplexItemActionState = ComplexItemActionState.InitActionAborted };
            try
            {
                await chart.InvokeExitActionsAsync();
                Assert.Equal(ComplexItemActionState.InitActionAborted, chart.ComplexItemActionState);
            }
            finally
            {
                chart.Close();
            }
        }

        [Fact]
        public void ChartThatClearsItsOwnErrorReportsNoErrorUpward()
        {
            var parent = new ReportedErrors();
            var chart = new TestTrendingChart(StartRenderer());
            chart.SetErrorNotificationCallback(parent);
            try
            {
                // An error that the chart clears again leaves the parent's last report empty.
                chart.SetErrorState(ErrorState.ErrorReading);
                chart.SetErrorState(ErrorState.NoError);
                Assert.Empty(parent.Last);
            }
            finally
            {
                chart.Close();
            }
        }

        [Fact]
        public async Task ValueThatIsNoNumberPutsTheChartInAReadError()
        {
            var logger = StartRenderer();
            var chart = new TestTrendingChart(logger);
            // A string value cannot be charted, so building ends in ErrorReading and clears both
            // the source list and the series, rather than keeping a partial chart.
            var sources = new SourceListViewModel { new FakeSource(true, Parameter("TAG", "not a number", logger)) };

            await chart.BuildFrom(sources);
            try
            {
                Assert.Equal(ErrorState.ErrorReading, chart.ErrorState);
                Assert.Null(chart.SourceList);
                Assert.Null(chart.SeriesCollection);
            }
            finally
            {
                chart.Close();
            }
        }
    }
}
