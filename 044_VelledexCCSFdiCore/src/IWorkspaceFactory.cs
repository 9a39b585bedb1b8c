/*
 * Builds workspaces in two ways. One overload wires a workspace to a director together with action
 * handling, device information, commit, sync and reference-list services. The other builds on a
 * given data source with only default-value, attribute and IEddService services.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

namespace Velledex.CCS.Fdi.Core
{
    public interface IWorkspaceFactory
    {
        IWorkspace CreateWorkspace<TWorkspace>(IView view, IWorkspaceDirector workspaceDirector, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, IEddService eddService, IActionHandler actionHandler, IDeviceInformationService deviceInformationService, ICommitActions commitActions, ISyncService syncService, IReferenceListBuilder referenceListBuilder) where TWorkspace : IWorkspace;

        IWorkspace CreateWorkspace<TWorkspace>(IDataSource dataSource, IView view, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, IEddService eddService) where TWorkspace : IWorkspace;
    }
}
