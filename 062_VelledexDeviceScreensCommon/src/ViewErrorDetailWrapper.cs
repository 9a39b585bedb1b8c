/*
 * Adapts one view's error detail for data binding by wrapping each of its parameter error details
 * and initializing them concurrently. The constructor only stores inputs, so InitializeAsync must
 * run before the collection or its flag hold anything. Child results are gathered into one
 * returned status, and any child failure is also logged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.Common
{
    public class ViewErrorDetailWrapper : BaseViewModel
    {
        #region Private Fields
        private readonly ViewErrorDetail viewErrorDetail;
        private readonly SystemId systemId;
        private readonly ObservableCollection<ParameterErrorDetailWrapper> parameterErrorDetails;
        private bool hasParameterErrorDetails;
        #endregion


        #region Public Properties

        public ObservableCollection<ParameterErrorDetailWrapper> ParameterErrorDetails { get { return parameterErrorDetails; } }

        public Status Status { get { return viewErrorDetail.Status; } }

        public string ViewName { get { return viewErrorDetail.ViewName; } }


        public bool HasParameterErrorDetails
        {
            get
            {
                return hasParameterErrorDetails;
            }
            private set
            {
                hasParameterErrorDetails = value;
                OnPropertyChanged(nameof(HasParameterErrorDetails)); // Notifies UI changes
            }
        }
        #endregion

        /// <summary>
        /// Creates an empty collection; children are added only when InitializeAsync runs.
        /// </summary>
        public ViewErrorDetailWrapper(ViewErrorDetail viewErrorDetail, ILogger logger, SystemId systemId) : base(logger)
        {
            this.viewErrorDetail = viewErrorDetail;
            this.systemId = systemId;
            this.parameterErrorDetails = new ObservableCollection<ParameterErrorDetailWrapper>();
        }

        public async Task<Status> InitializeAsync()
        {
            Status initStatus;
            var listOfTaskRemoveStatus = new List<Task<Status>>();

            // With a null detail, no wrappers are made, Task.WhenAll on the empty list yields an
            // empty array, and the method returns the success-branch status while
            // HasParameterErrorDetails stays false.
            if (viewErrorDetail != null)
            {
                foreach (var p in viewErrorDetail.ParameterErrorDetails)
                {
                    ParameterErrorDetailWrapper wrapper = new ParameterErrorDetailWrapper(p, Logger, systemId);
                    // Each child's initialization starts here and the wrapper is added right away,
                    // so the collection can show wrappers that are still initializing, in source
                    // order.
                    listOfTaskRemoveStatus.Add(wrapper.InitializeAsync());
                    ParameterErrorDetails.Add(wrapper);
                }
            }

            bool hasInitializationIssues = false;
            Status[] result = await Task.WhenAll(listOfTaskRemoveStatus);
            for (int i = 0; i < result.Length; i++)
            {
                // Any result not exactly true counts as an issue; one failure among three children
                // is enough.
                if (result[i].IsSuccessful != true)
                {
                    hasInitializationIssues = true;
                }
            }

            // Both branches build the same status except the last argument, which is true only
            // when no child reported an issue.
            if (!hasInitializationIssues)
            {
                initStatus = new Status(null, StatusType.Error, true);
            }
            else
            {
                initStatus = new Status(null, StatusType.Error, false);

                var logEntry = new DeviceScreenLogEntry(systemId, "ViewErrorDetailWrapper - Encountered initialization issues in some ParameterErrorDetailWrappers", new List<string> { "SaveCancelService" }, TraceEventType.Error);
                Logger.Log(logEntry);
            }

            // Set only after all child tasks have completed, so bound UI is notified once the list
            // is complete.
            if (ParameterErrorDetails.Count > 0)
            {
                HasParameterErrorDetails = true;
            }

            return initStatus;
        }

    }
}
