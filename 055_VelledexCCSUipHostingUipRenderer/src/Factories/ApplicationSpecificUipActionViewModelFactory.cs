/*
 * Builds an ApplicationSpecificUipActionViewModel for application-specific action items. The base
 * factory checks the runtime types of the model and handle before it calls the override below. The
 * dispatcher, logger and error-code message service come from the base class and are passed
 * unchanged into each view model.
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
    public class ApplicationSpecificUipActionViewModelFactory : UipActionViewModelFactory<ApplicationSpecificActionItem, IApplicationSpecificActions>
    {
        public ApplicationSpecificUipActionViewModelFactory(Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService)
            : base(dispatcher, logger, uipErrorCodeMessageService)
        {
        }

        public override IUipActionViewModel HandleCreateUipActionViewModel(ApplicationSpecificActionItem model,
            IApplicationSpecificActions modelHandle, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback)
        {
            // The whole action item goes to the view model. The standard factory passes only the
            // item's ActionId and Enabled values.
            return new ApplicationSpecificUipActionViewModel(systemId, uipInstanceId, model, modelHandle, uipErrorCallback, Dispatcher, Logger, UipErrorCodeMessageService);
        }
    }
}
