/*
 * Variant of the discreet bootstrapper that produces an UnsolicitedUiViewModel instead. It reuses
 * the base's protected logger and request handler, and keeps its own reference to the event
 * aggregator because the base field for it is private.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Common.Factories;
using Velledex.DeviceUI.Actions.Implementation.ViewModels;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Actions.Bootstrapping
{
    public class UnsolicitedUiActionBootstrapper : DiscreetActionBootstrapper
    {
        private readonly IEventAggregator _eventAggregator;

        public UnsolicitedUiActionBootstrapper(IActionUiRequestHandler actionUiRequestHandler,
            IEnumerable<IActionBase> actions, ILogger logger,
            IEventAggregator eventAggregator)
            : base(actionUiRequestHandler, actions, logger, eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public override IActionViewModel Bootstrap(IActionHostServices actionHostServices)
        {
            var actionItemFactory = 
                new ActionItemFactory(Logger,
                actionHostServices.RendererBootstrapper,
                actionHostServices.ParameterViewModelFactory,
                actionHostServices.DeviceScreenHostServices,
                actionHostServices.RendererBehavior);

            // This follows the same order as the base class: the factory is built first, then
            // UidActions is checked for null only.
            if (actionHostServices.UidActions == null)
            {
                throw new ArgumentException("actionHostServices");
            }

            // A new empty list is passed on every call, so the actions given to the constructor
            // are stored by the base but never reach this view model.
            return
                new UnsolicitedUiViewModel(
                    actionHostServices.Label, Logger, new List<IActionBase>(), actionItemFactory, ActionUiRequestHandler, _eventAggregator);
        }
    }
}
