/*
 * Creates parameter compare view models by forwarding each call's arguments to the
 * ParameterCompareViewModel constructor, together with the logger supplied when the factory was
 * built.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Implementation.ViewModels;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.Compare.Implementation.Factories
{
    public class ParameterCompareViewModelFactory: IParameterCompareViewModelFactory
    {
        private readonly ILogger _logger;

        public ParameterCompareViewModelFactory(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
            _logger = logger;
        }

        /// <summary>
        /// Performs no null checks of its own, so any argument checks happen in the
        /// ParameterCompareViewModel constructor.
        /// </summary>
        public ICompareViewModel CreateViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider, IUidContainerModel containerModel)
        {
            return new ParameterCompareViewModel(leftUidModelInfo, rightViewModelInfo, compareItemEqualityChangeNotification, _logger, compareRendererBehavior, parameterLabelProvider, containerModel);
        }
    }
}
