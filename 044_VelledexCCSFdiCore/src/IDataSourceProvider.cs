/*
 * Builds a data source for one view and hands it the services it works with: workspace director,
 * EDD service, default value resolver, action handler, sync and change counter services, and
 * others.
 */
using System;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

namespace Velledex.CCS.Fdi.Core
{
    public interface IDataSourceProvider
    {
        IDataSource CreateDataSource(IView view, IWorkspaceDirector workspaceDirector, IEddService eddService, IDefaultValueResolver defaultValueResolver, IActionHandler actionHandler,
                                     IDeviceInformationService deviceInformationService, ICommitActions commitActions, ISyncService syncService, IBitEnumValueModificationRule bitEnumValueModificationRule,
                                     IAttributeResolverLocator attributeResolverLocator, IReferenceListBuilder referenceListBuilder, Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService.IConfigChangeCounterService configChangeCounterService);
        /// <summary>
        /// Reports the concrete data source type this provider produces.
        /// </summary>
        Type DataSourceType { get; }
    }
}
