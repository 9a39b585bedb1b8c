/*
 * Builds the view model for a discreet action set. The constructor stores a UI request handler, a
 * logger, a fixed collection of actions and an event aggregator. Each Bootstrap call turns the
 * host services it is given into a new ActionItemFactory and passes that factory, together with
 * the stored pieces, to a new DiscreetUserActionViewModel. Bootstrap is virtual and the logger and
 * request handler are protected, so subclasses can reuse them.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Common.Factories;
using Velledex.DeviceUI.Actions.Implementation.ViewModels;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Actions.Bootstrapping
{
    using System;

    public class DiscreetActionBootstrapper : IActionBootstrapper
    {
        protected readonly ILogger Logger;

        private readonly IEnumerable<IActionBase> _actions;
        protected readonly IActionUiRequestHandler ActionUiRequestHandler;

        private readonly IEventAggregator _eventAggregator;

        public DiscreetActionBootstrapper(IActionUiRequestHandler actionUiRequestHandler, IEnumerable<IActionBase> actions,
            ILogger logger, IEventAggregator eventAggregator)
        {
            if (actionUiRequestHandler == null)
            {
                throw new ArgumentNullException("actionUiRequestHandler");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            ActionUiRequestHandler = actionUiRequestHandler;
            // Unlike the handler and logger, the actions and event aggregator are stored without a
            // null check.
            _actions = actions;
            Logger = logger;
            _eventAggregator = eventAggregator;
        }

        public virtual IActionViewModel Bootstrap(IActionHostServices actionHostServices)
        {
            var actionItemFactory = new ActionItemFactory(Logger,
                actionHostServices.RendererBootstrapper,
                actionHostServices.ParameterViewModelFactory,
                actionHostServices.DeviceScreenHostServices,
                actionHostServices.RendererBehavior);

            // Only whether UidActions is present is checked; the view model gets the injected
            // action collection, not UidActions. The factory is built before this point, so a null
            // actionHostServices fails on the property reads above rather than here.
            if (actionHostServices.UidActions == null)
            {
                throw new ArgumentException("actionHostServices");
            }

            return
                new DiscreetUserActionViewModel(
                    actionHostServices.Label, Logger, _actions, actionItemFactory, ActionUiRequestHandler, _eventAggregator);
        }
    }
}
