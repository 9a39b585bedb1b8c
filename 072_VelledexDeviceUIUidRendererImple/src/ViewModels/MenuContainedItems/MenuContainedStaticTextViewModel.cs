/*
 * Shows a text node as a menu entry that cannot be acted on. The constructor makes it visible, and
 * InitializeDataAsync reads the node's text into Label on a worker thread. Success marks the item
 * Static, while missing or failed text marks it Removed.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.Utilities.Common;
using System.Threading.Tasks;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    public class MenuContainedStaticTextViewModel : MenuContainedItemViewModel
    {
        /// <summary>
        /// Serializes Initialize calls on this instance, so concurrent runs cannot interleave their
        /// Label and State writes.
        /// </summary>
        private readonly Object _lockObj = new Object();

        public MenuContainedStaticTextViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ViewDataSource view = ViewDataSource.LocalDevice)
            : base(uidItem, logger, hostActionNotificationService, view)
        {
            Visibility = true;
        }

        public async override Task<Status> InitializeDataAsync()
        {

            Status status = new Status();

            try
            {
                 // The as cast yields null for a node that is not IUidText. GetText then throws
                 // NullReferenceException inside the task, which is caught and logged below, and
                 // status keeps its default value.
                 var uid = UidNode as IUidText;
                 status = await Task.Run(() => Initialize(uid));

                if (status.IsSuccessful)
                {
                    // Static is set only on success, and a failure has already set Removed inside
                    // Initialize.
                    State = ItemState.Static;
                }
            }
            catch (Exception ex)
            {
                var logEntry = new ContainerLogEntry(Label, $"{GetType().Name} InitializeDataAsync failed.", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }
            return status;
        }


        private Status Initialize(IUidText uid)
        {
            var result = new Status();
            lock (_lockObj)
            {

                SingleResult<object> status = uid.GetText();
                // Unlike the parameter item, null text data counts as a failure here instead of
                // getting a placeholder label.
                if(status != null && ((StatusResult)status).Status.IsSuccessful && status.Data != null)
                {
                    result = ((StatusResult)status).Status;
                    Label = status.Data.ToString();
                }
                else
                {
                    State = ItemState.Removed;
                    // Holds the GetText status, or a single null entry when GetText returned null.
                    var innerStatuses = new List<Status>()
                   {
                      status == null ? null : ((StatusResult)status).Status
                   };
                    result = new Status("Unsuccessful GetContent(...) result.", StatusType.Error, innerStatuses, false);
                }

            }
            return result;
        }
    }
}
