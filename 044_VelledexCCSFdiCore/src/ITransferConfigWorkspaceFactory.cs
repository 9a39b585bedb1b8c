/*
 * Adds to the workspace factory an overload for transfer workspaces. It takes a source and a
 * destination view instead of one view, plus the same services. TWorkspace is constrained to
 * ITransferConfigWorkspace.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

namespace Velledex.CCS.Fdi.Core
{
    public interface ITransferConfigWorkspaceFactory : IWorkspaceFactory
    {
        IWorkspace CreateWorkspace<TWorkspace>(IView sourceView, IView destinationView, IWorkspaceDirector workspaceDirector, IDefaultValueResolver defaultValueResolver,
        IAttributeResolverLocator attributeResolverLocator, IEddService eddService, IActionHandler actionHandler, IDeviceInformationService deviceInformationService, ICommitActions commitActions, ISyncService syncService, IReferenceListBuilder referenceListBuilder) where TWorkspace : ITransferConfigWorkspace;
    }
}
