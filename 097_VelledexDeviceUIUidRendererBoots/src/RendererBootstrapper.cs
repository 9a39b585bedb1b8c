/*
 * Builds the top-level view model for a device UI tree and wires up the factories that turn each
 * kind of tree node into a view model. Each Bootstrap overload checks its arguments and calls
 * InitializeComponents. That call builds a fresh main item factory and a parameter factory and
 * passes them to the static UidRendererServiceLocator. The overload then picks layout rules for
 * the requested format, builds a top-level menu view model, stores it in TopLevelViewModel and
 * returns it. The read-only flag, view source, write-as-one popup flag and protocol from the
 * constructor are passed into the view models and factories. Because the locator is initialized
 * again on every bootstrap, the latest call decides which factories are handed to it.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories.Charts;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories.Waveforms;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Bootstrapping
{
    /// <summary>
    /// Adds type-keyed node factories, chart and waveform registries and the top-level view model
    /// types on top of the shared bootstrapping in CommonRendererBootstrapper, which supplies
    /// LayoutManagerFactory, EventAggregator, DeviceTypeInfoProvider and the attribute and
    /// parameter registries.
    /// </summary>
    public class RendererBootstrapper : CommonRendererBootstrapper, IRendererBootstrapper, IParameterContentBootstrapper, IMainItemContentBootstrapper
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Given to every container factory (dialog, window, edit display, group, menu, page,
        /// table), so containers share one source of default labels.
        /// </summary>
        protected IContainerDefaultLabelProvider _containerDefaultLabelProvider;
        /// <summary>
        /// Reaches charts only through the tick marks factory, which only the gauge chart factory
        /// receives.
        /// </summary>
        protected ITickMarksCountOverrideService _tickMarksCountOverrideService;
        /// <summary>
        /// Overwritten by each Bootstrap or BootstrapWriteAsOne call, so it holds the most recently
        /// built top-level view model.
        /// </summary>
        protected IUidRenderer TopLevelViewModel;
        private IUidRenderer _uidRenderer;
        /// <summary>
        /// Backs IsReadOnly, whose setter is private, so in this class it is set only by the
        /// constructor.
        /// </summary>
        private bool m_readOnly;
        protected ViewDataSource View;
        protected bool IsWriteAsOnePopupAllowed;
        /// <summary>
        /// Passed only to the menu container factory; no other factory here receives the protocol.
        /// </summary>
        protected Protocol DeviceProtocol;

        public IUidRenderer UidRenderer
        {
            get { return _uidRenderer; }
            set { _uidRenderer = value; }
        }

        public bool IsReadOnly
        {
            get { return m_readOnly; }
            private set { m_readOnly = value; }
        }

        

        /// <summary>
        /// By default the renderer is read-only, uses ViewDataSource.None and allows the
        /// write-as-one popup. The base constructor runs before the checks below, so it receives
        /// deviceTypeInfoProvider before that check runs.
        /// </summary>
        public RendererBootstrapper(ILogger logger, IContainerDefaultLabelProvider containerDefaultLabelProvider,
            IDeviceTypeInfoProvider deviceTypeInfoProvider,
            ITickMarksCountOverrideService tickMarksCountOverrideService,
            IEventAggregator eventAggregator, Protocol deviceProtocol, ViewDataSource view = ViewDataSource.None, bool isReadOnly = true,
            bool isWriteAsOnePopupAllowed = true)
            : base(logger, deviceTypeInfoProvider, eventAggregator)
        {
            // Only these two dependencies are checked here; logger, the label provider and the
            // event aggregator are stored or passed on without a null check.
            if (deviceTypeInfoProvider == null) throw new ArgumentNullException("deviceTypeInfoProvider");
            if (tickMarksCountOverrideService == null) throw new ArgumentNullException("tickMarksCountOverrideService");
            _logger = logger;
            IsReadOnly = isReadOnly;
            View = view;
            DeviceProtocol = deviceProtocol;
            IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;
            _containerDefaultLabelProvider = containerDefaultLabelProvider;
            _tickMarksCountOverrideService = tickMarksCountOverrideService;
        }

        /// <summary>
        /// Gets whether the top-level renderer can render the node: it loads the content of a layout or of an edit display, and nothing else.
        /// </summary>
        public System.Threading.Tasks.Task<bool> IsNodeRenderable(IUidBase uidNode)
        {
            // The result is already completed when returned. A null node fails both type tests, so
            // it gives false rather than an exception.
            return System.Threading.Tasks.Task.FromResult(uidNode is IUidLayout<IUidLayoutContent> || uidNode is IUidLayout<IUidEditDisplayContent>);
        }

        /// <summary>
        /// A null uid or logger raises ArgumentException, not ArgumentNullException, so a caller
        /// that catches only ArgumentNullException will not catch those two.
        /// </summary>
        public virtual IUidRenderer Bootstrap(IUidBase uid, LayoutFormat layoutFormat, ILogger logger,
            IHostServices hostServices, IRendererBehavior rendererBehavior)
        {
            if (uid == null) throw new ArgumentException("uid");
            if (logger == null) throw new ArgumentException("logger");
            if (hostServices == null) throw new ArgumentNullException("hostServices");
            if (rendererBehavior == null) throw new ArgumentNullException("rendererBehavior");

            // This order is kept: node factories are set up first, then layout rules are chosen
            // for the format, then the top-level view model is created with the read-only flag
            // from the constructor.
            InitializeComponents(hostServices);
            var layoutRuleFactory = LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new TopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
                rendererBehavior, IsReadOnly, View, IsWriteAsOnePopupAllowed, EventAggregator, false);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Overload resolution happens at compile time: a reference typed as IUid lands here, one
        /// typed only as IUidBase lands in the overload above. Apart from the node type, both do
        /// the same work.
        /// </summary>
        public virtual IUidRenderer Bootstrap(IUid uid, LayoutFormat layoutFormat, ILogger logger,
            IHostServices hostServices, IRendererBehavior rendererBehavior)
        {
            if (uid == null) throw new ArgumentException("uid");
            if (logger == null) throw new ArgumentException("logger");
            if (hostServices == null) throw new ArgumentNullException("hostServices");
            if (rendererBehavior == null) throw new ArgumentNullException("rendererBehavior");

            InitializeComponents(hostServices);
            var layoutRuleFactory = LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new TopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
                rendererBehavior, IsReadOnly, View, IsWriteAsOnePopupAllowed, EventAggregator, false);
            return TopLevelViewModel;
        }
        /// <summary>
        /// Unlike the other overloads, this one takes the read-only flag per call instead of using
        /// IsReadOnly. It does not check rendererBehavior, so a null value is passed straight to
        /// the view model.
        /// </summary>
        public virtual IUidRenderer Bootstrap(IUidEditDisplay uid, LayoutFormat layoutFormat, ILogger logger,
            IHostServices hostServices, IRendererBehavior rendererBehavior, bool isReadonly)
        {
            if (uid == null) throw new ArgumentException("uid");
            if (logger == null) throw new ArgumentException("logger");
            if (hostServices == null) throw new ArgumentNullException("hostServices");

            InitializeComponents(hostServices);
            var layoutRuleFactory = LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new TopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
                rendererBehavior, isReadonly, View, IsWriteAsOnePopupAllowed, EventAggregator, false);
            return TopLevelViewModel;
        }


        /// <summary>
        /// Builds a WriteAsOneTopLevelMenuViewModel around a single parameter and requires a change
        /// callback. rendererBehavior is not checked here either, and the argument order differs
        /// from TopLevelMenuViewModel.
        /// </summary>
        public virtual IUidRenderer BootstrapWriteAsOne(IParameterBase uid, LayoutFormat layoutFormat, ILogger logger,
            IHostServices hostServices, IRendererBehavior rendererBehavior, IParameterValueChangeNotificationCallback parameterValueChangeNotificationCallback)
        {
            if (uid == null) throw new ArgumentException("uid");
            if (logger == null) throw new ArgumentException("logger");
            if (hostServices == null) throw new ArgumentNullException("hostServices");
            if (parameterValueChangeNotificationCallback == null) throw new ArgumentNullException("parameterValueChangeNotificationCallback");

            InitializeComponents(hostServices);
            var layoutRuleFactory = LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            TopLevelViewModel = new WriteAsOneTopLevelMenuViewModel(uid, layoutRuleFactory, logger, hostServices, LayoutManagerFactory,
                IsReadOnly, View, IsWriteAsOnePopupAllowed, parameterValueChangeNotificationCallback, rendererBehavior, EventAggregator);
            return TopLevelViewModel;
        }

        /// <summary>
        /// Returns a newly built factory tree on every call and does not touch
        /// UidRendererServiceLocator, so it leaves the factories held by the locator as they are.
        /// </summary>
        public IMainItemViewModelFactory GetMainItemViewModelFactory(IHostServices hostServices)
        {
            return CreateMainItemViewModelFactory(hostServices);
        }

        protected void InitializeComponents(IHostServices hostServices)
        {
            // A new main item factory tree is built on every initialization; instances are not
            // reused across bootstraps.
            var factory = CreateMainItemViewModelFactory(hostServices);
            // The explicit cast throws InvalidCastException if the base class returns any other
            // IParameterViewModelFactory implementation.
            var parameterfactory =
                (ParameterViewModelFactory) GetParameterViewModelFactory(hostServices);

            var cyvovanComplexItemSizeFormatter = new CyvovanComplexItemSizeFormatter();
            // The vertical-parameters setting is read from the device type info each time the
            // locator is initialized, not once at construction.
            UidRendererServiceLocator.Initialize(factory, parameterfactory, cyvovanComplexItemSizeFormatter,
                DeviceTypeInfoProvider.ShouldShowVerticalParameters(), _logger);
        }
        /// <summary>
        /// Wires every node factory, chart factory, waveform registry and parameter registry into
        /// one MainItemViewModelFactory. Each call creates all of these objects anew.
        /// </summary>
        private MainItemViewModelFactory CreateMainItemViewModelFactory(IHostServices hostServices)
        {
            if (hostServices == null) throw new ArgumentException("hostServices");
            // Maps a node interface type to the factory that builds its view model; the
            // registrations below fill it before it is wrapped.
            var itemFactoryRegistry = new ItemViewModelFactoryRegistry(_logger);

            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidDialog),
                new DialogContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));

            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidWindow),
                new WindowContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidEditDisplay),
                new EditDisplayContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidAction), new ActionViewModelFactory(hostServices, _logger, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidGroup),
                new GroupContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidMenu),
                new MenuContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, DeviceProtocol, _logger,
                    LayoutManagerFactory, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidPage),
                new PageContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidTable),
                new TableContainerViewModelFactory(hostServices, _containerDefaultLabelProvider, _logger,
                    LayoutManagerFactory, EventAggregator));
            // One axis resolver is created per factory tree and used only by the graph factory.
            var graphAxisResolver = new GraphAxisResolver(_logger);
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidGraph),
                new GraphViewModelFactory(hostServices, _logger,EventAggregator, graphAxisResolver));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidGrid),
                new GridViewModelFactory(hostServices, _logger,EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidText), new TextItemViewModelFactory(_logger));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidRowBreak), new RowbreakViewModelFactory(_logger));
            // This entry is keyed by a view model interface, not by a node interface like the
            // other entries.
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(ITabControlViewModel),
                new TabControlViewModelFactory(_logger));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidColumnBreak),
                new ColumnbreakViewModelFactory(_logger));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidSource), new SourceViewModelFactory(hostServices, _logger));
            // Waveform view models get data points from a parameter data point factory that
            // publishes through the same event aggregator as the other factories.
            var waveformVmRegistry = new WaveformViewModelFactoryRegistry(
                new ParameterDataPointFactory(_logger, EventAggregator), hostServices, _logger);
            // Charts are looked up by ChartTypeEnum value rather than by interface type. Six types
            // are registered below, and all six factories share one limits resolver and one UI
            // properties provider.
            var chartVmFactoryRegistry = new ChartViewModelFactoryRegistry(_logger);
            // The tick marks factory depends on the override service, so only gauges can have
            // their tick mark count overridden.
            var tickMarksViewModelFactory = new TickMarksViewModelFactory(_tickMarksCountOverrideService);
            var chartLimitsResolver = new ChartLimitsResolver(_logger);
            var chartUiPropertiesProvider = new ChartUiPropertiesProvider(_logger);
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.Gauge,
                new GaugeMeterChartViewModelFactory(hostServices, _logger, tickMarksViewModelFactory, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.HorizontalBar,
                new HorizontalMeterChartViewModelFactory(hostServices, _logger, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.Scope,
                new ScopeTrendingChartViewModelFactory(hostServices, _logger, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.Strip,
                new StripTrendingChartViewModelFactory(hostServices, _logger, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.Sweep,
                new SweepTrendingChartViewModelFactory(hostServices, _logger, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            chartVmFactoryRegistry.RegisterItemViewModelFactory(ChartTypeEnum.VerticalBar,
                new VerticalMeterChartViewModelFactory(hostServices, _logger, EventAggregator, chartLimitsResolver, chartUiPropertiesProvider));
            // One attribute registry from the base class is shared by the plugin, image and axis
            // factories.
            var attributeViewModelFactoryRegistry = BootstrapAttributeViewModelFactoryRegistry();
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidPlugin),
                new UidPluginViewModelFactory(attributeViewModelFactoryRegistry, _logger, EventAggregator));
            // hostServices fills two constructor arguments of the image factory.
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidImage),
                new ImageViewModelFactory(attributeViewModelFactoryRegistry, hostServices, hostServices, _logger, EventAggregator));
            itemFactoryRegistry.RegisterItemViewModelFactory(typeof(IUidAxis),
                new AxisViewModelFactory(attributeViewModelFactoryRegistry, _logger, EventAggregator));
            // The parameter item registry comes from the base class and is combined with the item,
            // chart and waveform registries in the returned factory.
            var parameterItemViewModelFactoryRegistry = BootstrapParameterItemViewModelFactoryRegistry(hostServices);
            
            return new MainItemViewModelFactory(itemFactoryRegistry, chartVmFactoryRegistry, waveformVmRegistry, parameterItemViewModelFactoryRegistry,
                _logger);
        }
    }
}
