/*
 * Builds the top-level compare renderer that sets a left UID content against a right view content.
 * The constructor creates the parameter, UID wrapper and layout factories once from the logger.
 * Each Bootstrap call checks its inputs, stores the given behavior and rebuilds the container
 * factory with it. It then initializes the static UidRendererServiceLocator and returns a new
 * TopLevelMenuCompareViewModel wired to those factories. The locator is initialized before the
 * view model is constructed.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Implementation;
using Velledex.DeviceUI.Compare.Implementation.Factories;
using Velledex.DeviceUI.Compare.Implementation.ViewModels;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.Factory;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Compare.Bootstrapping
{
    public class CompareBootstrapper : ICompareBootstrapper
    {
        private readonly ILogger _logger;
        private readonly IParameterCompareViewModelFactory _parameterCompareViewModelFactory;
        /// <summary>
        /// Not readonly because every Bootstrap call replaces it, so it carries that call's
        /// behavior.
        /// </summary>
        private IContainerCompareViewModelFactory _containerCompareViewModelFactory;
        private readonly IUidModelWrapperFactory _uidModelWrapperFactory;
        private readonly ILayoutManagerFactory _layoutManagerFactory;
        /// <summary>
        /// Null until the first Bootstrap call, then overwritten by each later call.
        /// </summary>
        private ICompareRendererBehavior _compareRendererBehavior;

        #region Constructor
        /// <summary>
        /// Constructs an instance of the CompareBootstrapper
        /// </summary>
        /// <param name="logger">An instance of the ILogger</param>
        public CompareBootstrapper(ILogger logger)
        {
            // Checked first because every factory built below receives this logger.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;

            // One label provider instance, handed only to the UID model wrapper factory.
            var labelProvider = new ParameterCompareLabelProvider();

            // These factories are created once and reused by every renderer this instance returns
            // (the container factory is rebuilt with each Bootstrap behavior), so they share the
            // same logger.
            _layoutManagerFactory = new LayoutManagerFactory(_logger);

            _parameterCompareViewModelFactory = new ParameterCompareViewModelFactory(_logger);
            _uidModelWrapperFactory = new UidContainerModelWrapperFactory(_logger, labelProvider);
            // Bootstrap builds a new container factory before returning any renderer, so returned
            // renderers get that one rather than this instance.
            _containerCompareViewModelFactory = new ContainerCompareViewModelFactory(_parameterCompareViewModelFactory, _uidModelWrapperFactory, _logger, _compareRendererBehavior);
        }
        #endregion

        public ICompareUidRenderer TopLevelMenuCompareViewModel;

        #region Properties
        private ICompareUidRenderer _compareUidRenderer;
        /// <summary>
        /// Holds whatever renderer a caller assigns; Bootstrap neither reads nor sets it.
        /// </summary>
        public ICompareUidRenderer CompareUidRenderer
        {
            get
            {
                return _compareUidRenderer;
            }

            set
            {
                _compareUidRenderer = value;
            }
        }

        #endregion

        /// <summary>
        /// Performs a bootstrap of the compare renderer
        /// </summary>
        /// <returns>Returns an instance of a top level compare UID renderer.</returns>
        public ICompareUidRenderer Bootstrap(
            UidCompareContentInfo leftContentInfo,
            ViewCompareContentInfo rightContentInfo,
            IHostServices hostServices,
            IMainItemViewModelFactory mainItemViewModelFactory,
            IParameterViewModelFactory parameterViewModelFactory,
            bool shouldShowVerticalParameters,
            ICompareRendererBehavior compareRendererBehavior,
            IEventAggregator eventAggregator)
        {
            // All four checks run before any field changes, so a call that throws here keeps the
            // previous behavior and container factory.
            if (leftContentInfo == null)
            {
                throw new ArgumentNullException("leftContentInfo");
            }
            if (rightContentInfo == null)
            {
                throw new ArgumentNullException("rightContentInfo");
            }
            if (hostServices == null)
            {
                throw new ArgumentNullException("hostServices");
            }
            if (compareRendererBehavior == null)
            {
                throw new ArgumentException("compareRendererBehavior");
            }
            // The behavior is stored and the container factory rebuilt together, so the factory
            // and the returned view model share the same behavior.
            _compareRendererBehavior = compareRendererBehavior;
            _containerCompareViewModelFactory = new ContainerCompareViewModelFactory(_parameterCompareViewModelFactory, _uidModelWrapperFactory, _logger, _compareRendererBehavior);

            // A new formatter is created on each call and passed only to the locator.
            ISizeFormatter<ushort, ushort, HeightAndWidthEnum> complexUidSizeFormatter = new CyvovanComplexItemSizeFormatter();

            // The casts require the concrete MainItemViewModelFactory and
            // ParameterViewModelFactory types; any other implementation throws
            // InvalidCastException before the locator is initialized.
            UidRendererServiceLocator.Initialize(
                (MainItemViewModelFactory)mainItemViewModelFactory, 
                (ParameterViewModelFactory)parameterViewModelFactory,
                complexUidSizeFormatter, 
                shouldShowVerticalParameters,
                _logger);

            // CompareSpecifier pairs the left and right content. Renderers from separate calls
            // share the same parameter, wrapper and layout factories, but each call gets its own
            // container factory.
            return new TopLevelMenuCompareViewModel(
                new CompareSpecifier(leftContentInfo, rightContentInfo),
                _logger, hostServices, _parameterCompareViewModelFactory, _containerCompareViewModelFactory, _uidModelWrapperFactory, _layoutManagerFactory, compareRendererBehavior, eventAggregator);
        }
    }
}
