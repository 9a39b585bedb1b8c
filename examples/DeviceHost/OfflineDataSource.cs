using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Fdi.Core;

namespace DeviceHost
{
    /// <summary>
    /// The host's device repository for the configuration engine's offline view (DeviceOfflineView): each device's stored
    /// configuration, one value per parameter (by system id and the parameter's value access key), kept in memory for the
    /// host's run. A transfer from the device (upload) writes it; a transfer to the device (download) reads it. The same
    /// store, for the view type TemplatesCurrentView, keeps the host's device templates (each template's values by its system id),
    /// and for HistoryView the host's history of device configurations (each device's recorded values by its system id).
    /// </summary>
    public class OfflineDataSourceProvider : IDataSourceProvider
    {
        private readonly ConcurrentDictionary<string, OfflineDataSource> _devices = new ConcurrentDictionary<string, OfflineDataSource>();

        /// <param name="viewType">The view whose data source it is: DeviceOfflineView (the default), TemplatesCurrentView or HistoryView.</param>
        public OfflineDataSourceProvider(Type viewType = null)
        {
            DataSourceType = viewType ?? typeof(DeviceOfflineView);
        }

        public Type DataSourceType { get; }

        public IDataSource CreateDataSource(IView view, IWorkspaceDirector workspaceDirector, IEddService eddService, IDefaultValueResolver defaultValueResolver,
            IActionHandler actionHandler, IDeviceInformationService deviceInformationService, ICommitActions commitActions, ISyncService syncService,
            IBitEnumValueModificationRule bitEnumValueModificationRule, IAttributeResolverLocator attributeResolverLocator, IReferenceListBuilder referenceListBuilder,
            IConfigChangeCounterService configChangeCounterService) => GetDevice(view.SystemId);

        /// <summary>The stored configuration of a device (empty until something is written).</summary>
        public OfflineDataSource GetDevice(SystemId systemId) => _devices.GetOrAdd(systemId.ToString(), _ => new OfflineDataSource());
    }

    /// <summary>One device's stored configuration: reads answer the stored value (Unavailable when none is stored), writes store it.</summary>
    public class OfflineDataSource : IDataSource
    {
        private readonly ConcurrentDictionary<CompoundKey, object> _values = new ConcurrentDictionary<CompoundKey, object>();

        public event Action<ValueChangedEventArgs> NotifyValueChanged { add { } remove { } }

        public event Action<ValueChangedEventArgs> NotifyValueWritten { add { } remove { } }

        /// <summary>The stored value of a parameter, or null.</summary>
        public object GetStored(IdedValueItemReferenceIdentifier parameter) => _values.TryGetValue(parameter.ValueAccessKey, out var value) ? value : null;

        public void Store(IdedValueItemReferenceIdentifier parameter, object value) => _values[parameter.ValueAccessKey] = value;

        public IAsyncResult BeginGetSourceValue(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
        {
            var result = new AsyncResult<GetSourceValueResult>(callback, state);
            var value = _values.TryGetValue(getSourceValueSpecifier.ReferenceIdentifier.ValueAccessKey, out var data)
                ? new SourceValue(data, new DataQuality(), DateTime.Now)
                : new SourceValue(new DataQuality(QualityEnum.Unavailable), DateTime.Now);
            result.SetAsCompleted(new GetSourceValueResult(new ConfigurationStatus(), value), null, true);
            return result;
        }

        public IAsyncResult BeginGetSourceValueWithoutPendingQuality(GetSourceValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state) =>
            BeginGetSourceValue(getSourceValueSpecifier, context, callback, state);

        public GetSourceValueResult EndGetSourceValue(IAsyncResult asyncResult) => ((AsyncResult<GetSourceValueResult>)asyncResult).EndInvoke();

        public List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc = true)
        {
            var results = new List<WriteValueInfoResult>();
            foreach (var write in writeValueList)
            {
                Store(write.ValueIdentifier, write.Value);
                results.Add(new WriteValueInfoResult(write, new ConfigurationStatus()));
            }
            return results;
        }

        public uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context) => 0;

        public void ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, IList<WriteValueInfo> valuePairs) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The host's repository keeps no lists");

        public void ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The host's repository keeps no lists");

        public Status LockCommunication(SystemId systemId, CallHandleContext context) => new ConfigurationStatus();

        public Status UnlockCommunication(SystemId systemId, CallHandleContext context) => new ConfigurationStatus();

        public IAsyncResult BeginSendSourceRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The offline view sends no requests");

        public SendCommRequestSourceValueResult EndSendSourceRequest(IAsyncResult ar) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The offline view sends no requests");

        public IAsyncResult BeginSendSourceRawRequest(Velledex.CCS.Communication.Interfaces.RequestBase request, CallHandleContext context, AsyncCallback callback, object state) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The offline view sends no requests");

        public Velledex.CCS.Communication.Interfaces.SendRequestResult EndSendSourceRawRequest(IAsyncResult ar) =>
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.NotSupported), "The offline view sends no requests");

        public void Invalidate(CallHandleContext context)
        {
        }

        public void Dispose()
        {
        }
    }
}
