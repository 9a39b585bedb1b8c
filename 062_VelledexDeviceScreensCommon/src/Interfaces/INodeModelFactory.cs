/*
 * Creates, for a system id and model context, an access control model, a device view that also
 * takes an edit mode and data source, and a historic view.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeModelFactory
    {
        IAccessControl CreateDeviceAccessControlModel(ViewDataSource deviceModelViewType, SystemId id, IModelContext modelContext);

        IView CreateDeviceViewModel(EditModeState editModeState, ViewDataSource deviceModelViewType, SystemId id, IModelContext modelContext);

        IView CreateHistoricView(SystemId id, IModelContext modelContext);
    }
}
