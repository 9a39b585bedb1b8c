namespace Velledex.DeviceUI.UidRenderer.Bootstrapping
{
    using Interfaces;
    using System;
    using Utilities.Common.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using DeviceScreens.Interfaces;
    using Velledex.CCS.Client.Interfaces;
    using Common.Interfaces;
    using Implementations.ViewModels.Containers;

    /// <summary>
    /// Builds the critical parameters container view model for one device screen. It is also usable
    /// through the parameter list and parameter content bootstrapper interfaces.
    /// </summary>
    public class CriticalParametersRendererBootstrapper : CommonRendererBootstrapper, IParameterListRenderererBootstrapper, IParameterContentBootstrapper
    {
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalParametersRendererBootstrapper" /> class.
        /// </summary>
        /// <param name="logger">Debug <see cref="Velledex.CCS.Common.Logging.Interfaces.ILogger">Logger</see>.</param>
        /// <param name="deviceTypeInfoProvider">The device type info provider.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public CriticalParametersRendererBootstrapper(ILogger logger, IDeviceTypeInfoProvider deviceTypeInfoProvider, IEventAggregator eventAggregator)
            : base(logger, deviceTypeInfoProvider, eventAggregator)
        {
            // The same aggregator instance goes to the base constructor and is kept here, so the
            // view model and the bootstrapper share one event channel.
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Bootstraps all services needed for rendering a <see cref="CriticalParametersContainerViewModel" /> with all child
        /// parameter view models to match the contents of an <see cref="IView" />.
        /// </summary>
        /// <param name="view">The <see cref="IView" /> for which to build the model and factory. Must not be <see langword="null"/>.</param>
        /// <param name="layoutFormat">The configured device layout.</param>
        /// <param name="logger">Debug <see cref="Velledex.CCS.Common.Logging.Interfaces.ILogger">Logger</see>.</param>
        /// <param name="hostServices">Provider agnostic collection of services needed by a host of UID Critical Parameters.</param>
        /// <param name="rendererBehavior">Container for information regarding how the renderer should behave.</param>
        /// <returns>
        /// The <see cref="IUidRenderer"/> that was specified
        /// by the <see cref="LayoutFormat">LayoutFormat</see>.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Refers to <paramref name="logger"/> if it is <see langword="null" />.
        /// Refers to <paramref name="view"/> if it is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">Refers to <paramref name="hostServices"/> if it is <see langword="null" />.</exception>
        public IUidRenderer Bootstrap(IView view, LayoutFormat layoutFormat, ILogger logger, ICriticalParametersHostServices hostServices, IRendererBehavior rendererBehavior)
        {
            // view and logger are rejected with ArgumentException and hostServices with
            // ArgumentNullException. Callers catching a specific type must allow for both.
            if (view == null)
            {
                throw new ArgumentException("view");
            }
            if (logger == null)
            {
                throw new ArgumentException("logger"); 
            }
            if (hostServices == null)
            {
                throw new ArgumentNullException("hostServices");
            }

            // The parameter factory is built from hostServices, so this call must stay after the
            // null checks above.
            var parameterFactory = GetParameterViewModelFactory(hostServices);
            // The layout rule factory is picked by layoutFormat, so the returned renderer lays out
            // parameters according to the configured device layout. layoutFormat is passed through
            // without validation.
            var layoutRuleFactory = LayoutRuleFactoryProvider.GetLayoutRuleFactory(layoutFormat);
            // A new container view model is created on every call and nothing is cached, so each
            // view gets its own renderer. It receives the same event aggregator that was passed to
            // the base class.
            return new CriticalParametersContainerViewModel(
                view,
                layoutRuleFactory,
                logger,
                LayoutManagerFactory,
                parameterFactory,
                hostServices,
                rendererBehavior,
                _eventAggregator);
        }
    }
}
