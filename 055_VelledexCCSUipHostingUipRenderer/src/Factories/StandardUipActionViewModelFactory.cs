/*
 * Builds a StandardUipActionViewModel for standard action items. It plugs into the base factory,
 * which type-checks the untyped arguments and then calls the override below. The shared
 * dispatcher, logger and error-code message service held by the base class go into every view
 * model it creates.
 */
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.Dtm.Ui;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class StandardUipActionViewModelFactory : UipActionViewModelFactory<StandardActionItem, IStandardActions>
    {
        public StandardUipActionViewModelFactory(Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService) 
            : base(dispatcher, logger, uipErrorCodeMessageService )
        {
        }

        public override IUipActionViewModel HandleCreateUipActionViewModel(StandardActionItem model,
            IStandardActions modelHandle, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback)
        {
            // Only ActionId and Enabled are read from the item, and they are read at the moment of
            // creation. Enabled is a bool, so the view model receives a copy of its current value.
            return new StandardUipActionViewModel(systemId, uipInstanceId, model.ActionId, modelHandle, model.Enabled, uipErrorCallback, Dispatcher, Logger, UipErrorCodeMessageService);
        }
    }
}
