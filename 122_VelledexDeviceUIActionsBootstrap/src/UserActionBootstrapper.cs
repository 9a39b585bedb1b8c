/*
 * Builds a UserActionViewModel whose actions come from the host services rather than from
 * construction. The constructor requires a logger and a scan device progress tracker and stores
 * the event aggregator as given. Each Bootstrap call validates the host services, wraps their
 * renderer, parameter and screen services in a new ActionItemFactory, and passes that factory, the
 * UidActions and the tracker to the view model.
 */
namespace Velledex.DeviceUI.Actions.Bootstrapping
{
    using System;

    using Velledex.DeviceScreens.Interfaces;
    using Velledex.Utilities.Common.Interfaces;
    using Common.Factories;
    using Implementation.ViewModels;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Interfaces;

    public class UserActionBootstrapper : IActionBootstrapper
    {
        private readonly IEventAggregator _eventAggregator;
        private ILogger logger;
        private IScanDeviceProgressTracker scanDeviceProgressTracker;

        public UserActionBootstrapper(ILogger logger, IScanDeviceProgressTracker scanDeviceProgressTracker, IEventAggregator eventAggregator)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (scanDeviceProgressTracker == null)
            {
                throw new ArgumentNullException("scanDeviceProgressTracker");
            }

            this.logger = logger;
            this.scanDeviceProgressTracker = scanDeviceProgressTracker;
            this._eventAggregator = eventAggregator;
        }

        public IActionViewModel Bootstrap(IActionHostServices actionHostServices)
        {
            // Checking the argument itself before reading its properties means a null host gives
            // an ArgumentException instead of failing while the factory is built. Both cases
            // report the same parameter name, not which part was null.
            if (actionHostServices == null || actionHostServices.UidActions == null)
            {
                throw new ArgumentException("actionHostServices");
            }

            var actionItemFactory =
                new ActionItemFactory(
                    this.logger,
                    actionHostServices.RendererBootstrapper,
                    actionHostServices.ParameterViewModelFactory,
                    actionHostServices.DeviceScreenHostServices,
                    actionHostServices.RendererBehavior);

            // Each call yields a fresh factory and view model, while the logger, tracker and
            // aggregator instances are shared by every view model this bootstrapper creates.
            return new UserActionViewModel(actionHostServices.Label, this.logger, actionHostServices.UidActions, actionItemFactory, this.scanDeviceProgressTracker, _eventAggregator);
        }
    }
}
