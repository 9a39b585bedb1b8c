/*
 * Creates a renderer view model for one UIP instance of a system. It hands the view model its
 * label and UIP information, the message box, progress and DTM UI services, the renderer and call
 * contexts, device access, and the error and closing callbacks.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.DeviceAccess;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipRendererViewModelFactory
	{
		IUipRendererViewModel Create(SystemId systemId, IUipInstanceId uipInstanceId, string label, IUipInformation uipInformation, IUipMessageBoxService uipMessageBoxService, IUipProgressService uipProgressService, IDtmUiService dtmUiService, Context context, CallContext callContext, IDeviceAccess deviceAccess, IUipErrorCallback uipErrorCallback, IUipClosingCallback uipClosingCallback);
	}
}
