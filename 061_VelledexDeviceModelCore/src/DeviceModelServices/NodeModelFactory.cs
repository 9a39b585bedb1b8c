using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Velledex.DeviceModel.Core.DeviceModelLogEntry;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.DeviceModelServices
{
    public class NodeModelFactory : INodeModelFactory
    {
        private readonly ILogger logger;

        // Dictionary keyed by ViewDataSource.
        // The value is the Func used to create the IAccessController.
        // Examples of a view type are: Network and Disconnected
        // Since CCS AM allows for more than one connection, there may be more than one of those views.
        private readonly Dictionary<ViewDataSource, Func<SystemId, IModelContext, IAccessControl>> accessControlDataSource;
        private readonly object accessControlLock = new object();

        // Dictionary keyed by ViewDataSource.
        // The value is the Func used to create the IView.
        // Examples of a view type are: Network and Disconnected
        // Since CCS AM allows for more than one connection, there may be more than one of those views.
        private readonly Dictionary<ViewDataSource, Func<EditModeState, SystemId, IModelContext, IView>> nodeModelDataSource;
        private readonly object nodeModelLock = new object();

        // This ConcurrentDictionary is keyed by a unique identifier. The value is the IView.
        // Examples of a unique identifier which combines SystemId, UserContext, and ViewDataSource.
        private readonly ConcurrentDictionary<string, IView> nodeModels;
        private readonly ConcurrentDictionary<string, IAccessControl> nodeAccessControlModels;

        public NodeModelFactory(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            this.logger = logger;
            accessControlDataSource = new Dictionary<ViewDataSource, Func<SystemId, IModelContext, IAccessControl>>();
            nodeModelDataSource = new Dictionary<ViewDataSource, Func<EditModeState, SystemId, IModelContext, IView>>();
            nodeModels = new ConcurrentDictionary<string, IView>();
            nodeAccessControlModels = new ConcurrentDictionary<string, IAccessControl>();
        }

        public void RegisterAccessControl(ViewDataSource viewType, Func<SystemId, IModelContext, IAccessControl> accessControl)
        {
            lock (accessControlLock)
            {
                // Add throws on a second registration for the same view source; each source can be
                // registered only once.
                accessControlDataSource.Add(viewType, accessControl);
            }
        }

        public void RegisterView(ViewDataSource viewType, Func<EditModeState, SystemId, IModelContext, IView> view)
        {
            lock (nodeModelLock)
            {
                nodeModelDataSource.Add(viewType, view);
            }
        }

        // Method for SystemOverview View Navigation Utility.
        // Returns the cached AccessControl for the key, or creates and caches a new one.
        public IAccessControl CreateDeviceAccessControlModel(ViewDataSource deviceModelViewType, SystemId id, IModelContext modelContext)
        {
            // Key joins system, user context and view source, e.g. "S1_U1_Network", so each user
            // gets separate models per connection type.
            var key = string.Format("{0}_{1}_{2}", id, modelContext.UserContext, deviceModelViewType);
            IAccessControl accessControl = null;
            try
            {
                // Check and add are separate steps, so two threads may both invoke the factory;
                // TryAdd keeps the first, but this call returns its own instance.
                if (!nodeAccessControlModels.ContainsKey(key))
                {
                    // Throws KeyNotFoundException when no factory is registered for the view
                    // source; the catch logs it and the method returns null.
                    accessControl = accessControlDataSource[deviceModelViewType].Invoke(id, modelContext);
                    nodeAccessControlModels.TryAdd(key, accessControl);
                }
                else
                    accessControl = nodeAccessControlModels[key];
            }
            catch (Exception ex)
            {
                var entry = new NodeModelFactoryLogEntry(string.Format("Error creating AccessControl for {0}", id), new List<string>() { "CreateDeviceAccessControlModel" }, System.Diagnostics.TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                logger.Log(entry);
            }
            return accessControl;
        }

        // Method for Device Navigation Utility.
        // Returns the cached IView for the key, or creates and caches a new one.
        public IView CreateDeviceViewModel(EditModeState editModeState, ViewDataSource deviceModelViewType, SystemId id, IModelContext modelContext)
        {
            // Edit mode is part of the key, so read-only (None) and editable views of the same device are
            // cached separately.
            var key = string.Format("{0}_{1}_{2}_{3}", id, modelContext.UserContext, deviceModelViewType, editModeState);
            IView view = null;
            try
            {
                if (!nodeModels.ContainsKey(key))
                {
                    view = nodeModelDataSource[deviceModelViewType].Invoke(editModeState, id, modelContext);
                    nodeModels.TryAdd(key, view);
                }
                else
                    view = nodeModels[key];
            }
            catch (Exception ex)
            {
                var entry = new NodeModelFactoryLogEntry(string.Format("Error creating IView for {0}", id), new List<string>() { "CreateDeviceViewModel" }, System.Diagnostics.TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                logger.Log(entry);
            }
            return view;
        }

        // Used by Historic Hamburger Menu
        public IView CreateHistoricView(SystemId id, IModelContext modelContext)
        {
            // Historic views are always cached under None (read only), matching the key
            // CreateDeviceViewModel builds.
            var viewDataSource = ViewDataSource.Historic;
            var key = string.Format("{0}_{1}_{2}_{3}", id, modelContext.UserContext, viewDataSource, EditModeState.None);
            IView view = null;
            if (nodeModels.ContainsKey(key))
                view = nodeModels[key];
            else
            {
                // The access control model is created before the view, and its return value is not
                // used; it only fills the cache.
                CreateDeviceAccessControlModel(viewDataSource, id, modelContext);
                view = CreateDeviceViewModel(EditModeState.None, viewDataSource, id, modelContext);
            }
            return view;
        }

        /// <summary>
        /// Clears the factories and caches without disposing the cached models; after this, the
        /// Create methods log and return null until factories are registered again.
        /// </summary>
        public void Dispose()
        {
            lock (accessControlLock)
            {
                accessControlDataSource.Clear();
            }
            lock (nodeModelLock)
            {
                nodeModelDataSource.Clear();
            }
            nodeModels.Clear();
            nodeAccessControlModels.Clear();
        }
    }
}
