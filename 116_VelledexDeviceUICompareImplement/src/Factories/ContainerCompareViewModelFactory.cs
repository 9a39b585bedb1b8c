/*
 * Builds the compare view models for container-like UID elements: general containers, tab controls
 * and page containers. Each view model it creates receives this factory along with the parameter
 * view model factory, the wrapper factory and the logger. The renderer behavior stored at
 * construction is used for tab and page containers. CreateViewModel instead uses the behavior
 * passed on each call.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Implementation.ViewModels;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.Compare.Implementation.Factories
{
    public class ContainerCompareViewModelFactory: IContainerCompareViewModelFactory
    {
        private readonly ILogger _logger;
        private readonly IParameterCompareViewModelFactory _parameterCompareViewModelFactory;
        private readonly IUidModelWrapperFactory _uidModelWrapperFactory;
        /// <summary>
        /// Unlike the other dependencies this one is not null-checked, so it may be null and is
        /// then handed to tab and page containers as null.
        /// </summary>
        private ICompareRendererBehavior _compareRendererBehavior;

        public ContainerCompareViewModelFactory( IParameterCompareViewModelFactory parameterCompareViewModelFactory, IUidModelWrapperFactory uidModelWrapperFactory, ILogger logger, ICompareRendererBehavior compareRendererBehavior)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
            if (parameterCompareViewModelFactory == null)
                throw new ArgumentNullException(nameof(parameterCompareViewModelFactory));
            if (uidModelWrapperFactory == null)
                throw new ArgumentNullException(nameof(uidModelWrapperFactory));

            _logger = logger;
            _parameterCompareViewModelFactory = parameterCompareViewModelFactory;
            _uidModelWrapperFactory = uidModelWrapperFactory;
            _compareRendererBehavior = compareRendererBehavior;
        }
        /// <summary>
        /// Throws ArgumentNullException when either side is null. Throws ArgumentException when the
        /// left Uid is not a layout summary, grid or edit display, so a parameter-type left Uid,
        /// for example, is rejected here.
        /// </summary>
        public ICompareViewModel CreateViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider)
        {
            if (leftUidModelInfo == null)
                throw new ArgumentNullException(nameof(leftUidModelInfo));
            if (rightViewModelInfo == null)
                throw new ArgumentNullException(nameof(rightViewModelInfo));

            //Only these three types will create ContainerCompareViewModel
            if (leftUidModelInfo.Uid is IUidLayoutSummary || leftUidModelInfo.Uid is IUidGrid || leftUidModelInfo.Uid is IUidEditDisplay)
            {
                // Passes the compareRendererBehavior argument rather than the stored field, so
                // callers can choose the behavior per container.
                return new ContainerCompareViewModel(leftUidModelInfo, rightViewModelInfo, this, _parameterCompareViewModelFactory, _uidModelWrapperFactory, compareItemEqualityChangeNotification, _logger, compareRendererBehavior, parameterLabelProvider);
            }
            else
            {
                throw new ArgumentException("Arguments do not have valid types");
            }
        }

        /// <summary>
        /// Creates a tab control view model
        /// </summary>
        public ITabControlViewModel CreateTabContainer(UidModelInfo leftUidModelInfo, ViewModelInfo rightUidModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, IParameterCompareLabelProvider parameterLabelProvider)
        {
            // Throws only when both sides are null, so a null left with a non-null right passes
            // and the same holds the other way round.
            if (leftUidModelInfo == null && rightUidModelInfo == null)
                throw new ArgumentException("leftUidModelInfo and rightUidModelInfo cannot be both NULL!");
            return new TabControlViewModel(leftUidModelInfo, rightUidModelInfo, this, _parameterCompareViewModelFactory, _uidModelWrapperFactory, compareItemEqualityChangeNotification, _logger, _compareRendererBehavior, parameterLabelProvider);
        }

        public IPageContainerViewModel CreatePageContainer(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, IParameterCompareLabelProvider parameterLabelProvider)
        {
            // A null left is allowed, but a left that is present must carry a Uid, while the right
            // side must always be present.
            if (leftUidModelInfo != null && leftUidModelInfo.Uid == null)
                throw new ArgumentException("leftUidModelInfo.Uid is null!");
            if (rightViewModelInfo == null)
                throw new ArgumentNullException(nameof(rightViewModelInfo));

            return new PageContainerCompareViewModel(leftUidModelInfo, rightViewModelInfo, this, _parameterCompareViewModelFactory, _uidModelWrapperFactory, compareItemEqualityChangeNotification, _logger ,_compareRendererBehavior, parameterLabelProvider);
        }
    }
}
