using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// The top-level renderer of the "modify critical parameters" window: one parameter view model
    /// for each critical parameter of a view, made by the given parameter factory and laid out
    /// with the given rule.
    /// </summary>
    public class CriticalParametersContainerViewModel : TopLevelMenuViewModel
    {
        private readonly IView _view;
        private readonly IParameterViewModelFactory _parameterViewModelFactory;

        public CriticalParametersContainerViewModel(IView view, ILayoutRuleFactory layoutRuleFactory, ILogger logger, ILayoutManagerFactory layoutManagerFactory,
            IParameterViewModelFactory parameterViewModelFactory, ICriticalParametersHostServices hostServices, IRendererBehavior rendererBehavior, IEventAggregator eventAggregator)
            : base(layoutRuleFactory, logger, hostServices, layoutManagerFactory, rendererBehavior, eventAggregator)
        {
            _view = view;
            _parameterViewModelFactory = parameterViewModelFactory;
            Label = view?.BrowseName ?? string.Empty;
        }

        /// <summary>
        /// Makes a parameter view model of each critical parameter of the view, lays them out,
        /// reads their data and subscribes them.
        /// </summary>
        public override async Task<Status> InitializeAsync()
        {
            var parameters = _view.GetAllCriticalParameters();
            var items = new List<IItemViewModel>();
            if (parameters?.Status?.IsSuccessful == true)
            {
                foreach (var parameter in parameters.ItemsList.Where(result => result?.Status?.IsSuccessful == true && result.Data != null).Select(result => result.Data))
                {
                    var viewModel = _parameterViewModelFactory.CreateParameterViewModel(parameter);
                    if (viewModel == null)
                    {
                        continue;
                    }

                    viewModel.IsReadOnly = IsReadOnly;
                    viewModel.LayoutRule = LayoutRule;
                    (viewModel as IItemBehavior)?.UpdateBehavior(RendererBehavior);
                    (viewModel as IItemErrorCallback)?.SetErrorNotificationCallback(this);
                    items.Add(viewModel);
                }
            }

            await ProcessLayoutAsync(items);
            await InitializeDataAsync();
            await Task.WhenAll(items.OfType<ISubscribable>().Select(item => item.InitiateSubscriptionAsync()));
            State = ItemState.Ready;
            return new Status(null, StatusType.Success, true);
        }
    }
}
