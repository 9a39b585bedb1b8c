/*
 * Builds a top-level menu from one parameter and the parameters written together with it, instead
 * of from a UID node. The base class therefore gets a null UID. InitializeAsync creates a view
 * model for each parameter and copies the menu's settings into it. It then lays the view models
 * out, reads the data, subscribes all of them at once and finally marks the menu Ready.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// The top-level renderer of a write-as-one window: the parameter and the parameters written
    /// together with it (its write-as-one relations), laid out with the given rule; edits of them
    /// are reported to the caller's change callback.
    /// </summary>
    public class WriteAsOneTopLevelMenuViewModel : TopLevelMenuViewModel
    {
        private readonly IParameterBase _parameter;
        private readonly IParameterValueChangeNotificationCallback _parameterChangeNotificationCallback;

        public WriteAsOneTopLevelMenuViewModel(IParameterBase uidItem, ILayoutRuleFactory layoutRuleFactory, ILogger logger, IHostServices hostServices,
            ILayoutManagerFactory layoutManagerFactory, bool isReadOnly, ViewDataSource nodeType, bool isWriteAsOnePopupAllowed,
            IParameterValueChangeNotificationCallback parameterChangeNotificationCallback, IRendererBehavior rendererBehavior, IEventAggregator eventAggregator)
            : base((IUidBase)null, layoutRuleFactory, logger, hostServices, layoutManagerFactory, rendererBehavior, isReadOnly, nodeType, isWriteAsOnePopupAllowed, eventAggregator)
        {
            _parameter = uidItem;
            _parameterChangeNotificationCallback = parameterChangeNotificationCallback;
            // The label is the parameter's browse name, or an empty string when there is no
            // parameter.
            Label = uidItem?.BrowseName ?? string.Empty;
        }

        /// <summary>
        /// Makes a parameter view model of the parameter and of each of its write-as-one
        /// relations, lays them out, reads their data and subscribes them.
        /// </summary>
        public override async Task<Status> InitializeAsync()
        {
            if (_parameter == null)
            {
                // With no parameter nothing is built, State is left unchanged and the result is
                // Good.
                return new Status(StatusType.Good);
            }

            // The parameter itself comes first, ahead of its relations in the items passed to
            // layout.
            var parameters = new List<IParameterBase> { _parameter };
            var relations = _parameter.GetAllWriteAsOneParameters();
            // If the relation lookup fails, the menu shows only the parameter. Individual relation
            // results that failed or hold no data are dropped.
            if (relations?.Status?.IsSuccessful == true)
            {
                parameters.AddRange(relations.ItemsList.Where(result => result?.Status?.IsSuccessful == true && result.Data != null).Select(result => (IParameterBase)result.Data));
            }

            var items = new List<IItemViewModel>();
            foreach (var parameter in parameters)
            {
                var viewModel = UidRendererServiceLocator.Instance.ParameterViewModelFactory.CreateParameterViewModel(parameter);
                if (viewModel == null)
                {
                    // Parameters for which the factory returns no view model are left out of the
                    // layout.
                    continue;
                }

                // Each item takes the menu's read-only flag, view, popup permission and layout
                // rule, and the caller's change callback, so edits in any item reach that
                // callback.
                viewModel.IsReadOnly = IsReadOnly;
                viewModel.View = View;
                viewModel.IsWriteAsOnePopupAllowed = IsWriteAsOnePopupAllowed;
                viewModel.LayoutRule = LayoutRule;
                viewModel.ParameterChangeNotificationCallback = _parameterChangeNotificationCallback;
                (viewModel as IItemBehavior)?.UpdateBehavior(RendererBehavior);
                (viewModel as IItemErrorCallback)?.SetErrorNotificationCallback(this);
                items.Add(viewModel);
            }

            // The order is layout, then data, then subscriptions. The subscriptions of all items
            // start together, and the method returns success once every subscription task has
            // completed, whatever statuses they return.
            await ProcessLayoutAsync(items);
            await InitializeDataAsync();
            await Task.WhenAll(items.OfType<ISubscribable>().Select(item => item.InitiateSubscriptionAsync()));
            State = ItemState.Ready;
            return new Status(null, StatusType.Success, true);
        }
    }
}
