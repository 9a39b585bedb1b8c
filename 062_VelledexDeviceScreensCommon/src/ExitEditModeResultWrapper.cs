/*
 * Presents the outcome of leaving edit mode for one node as a view model. InitializeAsync must run
 * before the header and error detail are available: it builds the header text from the node's tag
 * and data source, picks the result's error detail whose view name equals the node's data source
 * name, wraps and initializes it, and logs an error when that initialization fails. The status
 * shown comes straight from the wrapped result.
 */
namespace Velledex.DeviceScreens.Common
{
    using System;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common.Logging;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.ViewModels;
    using System.Text;


    public class ExitEditModeResultWrapper : BaseViewModel
    {
        private ExitEditModeResult _exitEditModeResult;
        private readonly INodeDetails _nodeDetails;
        private ViewErrorDetailWrapper _viewErrorDetail;
        private string _deviceHeader;


        public INodeDetails NodeDetails
        {
            get { return _nodeDetails; }
        }

        /// <summary>
        /// Reads through to the wrapped result, so it reflects that result rather than the outcome
        /// of InitializeAsync.
        /// </summary>
        public Status Status
        {
            get { return _exitEditModeResult.Status; }
        }

        /// <summary>
        /// Raising the change notification lets bound views pick up the wrapper once
        /// InitializeAsync assigns it.
        /// </summary>
        public ViewErrorDetailWrapper ViewErrorDetail
        {
            get { return _viewErrorDetail; }

            set
            {
                _viewErrorDetail = value;
                OnPropertyChanged("ViewErrorDetail");
            }
        }


        public string DeviceHeader
        {
            get { return _deviceHeader; }
            // Set only while building the header, and without a change notification, so it must be
            // read after InitializeAsync.
            private set { _deviceHeader = value; }
        }

        public ExitEditModeResultWrapper(INodeDetails nodeDetails, ExitEditModeResult exitEditModeResult,
            ILogger logger) : base(logger)
        {
            _nodeDetails = nodeDetails;
            _exitEditModeResult = exitEditModeResult;
        }

        /// <summary>
        /// The header is the device tag label, a space, the node's tag, then the data source label
        /// in parentheses.
        /// </summary>
        private void InitilizeDeviceHeader()
        {
            var diplayedValue = new StringBuilder();

            diplayedValue.Append(DeviceScreenResource.DeviceTag);
            diplayedValue.Append(" " + NodeDetails.DeviceTag);

            var dataString = string.Empty;
            // Only Offline and Online add a label; any other source leaves empty parentheses, for
            // example "Tag T1 ()".
            switch(NodeDetails.NodeViewDataSource)
            {
                case ViewDataSource.Offline:
                    dataString = DeviceScreenResource.OfflineTime;
                    break;
                case ViewDataSource.Online:
                    dataString = DeviceScreenResource.CurrentTime;
                    break;            
            }
            
            diplayedValue.Append(" (" + dataString + ")" );
            DeviceHeader = diplayedValue.ToString();
        }

        public async Task<Status> InitializeAsync()
        {
            InitilizeDeviceHeader();
            // The match compares each detail's view name with the name of the node's data source
            // value, for example "Online".
            var viewErrorDetail = _exitEditModeResult.ViewErrorDetails.Find(IsNodeMatching);
            var viewErrorDetailWrapper = new ViewErrorDetailWrapper(viewErrorDetail, Logger, NodeDetails.NodeSystemId);
            Status status = await viewErrorDetailWrapper.InitializeAsync();
            // Assigned before the status check, so the wrapper is exposed even when its
            // initialization failed.
            ViewErrorDetail = viewErrorDetailWrapper;
            if (!status.IsSuccessful)
            {
                var entry = new DeviceScreenLogEntry(NodeDetails.NodeSystemId,
                    "ExitEditModeResultWrapper - Encountered an error while initializing the ViewErroDetailWrapper",
                    new System.Collections.Generic.List<string>() { "SaveCancelService" },
                    System.Diagnostics.TraceEventType.Error);
                Logger.Log(entry);
            }
            // The inner wrapper's status is returned unchanged, leaving the caller to decide how
            // to react to a failure that has already been logged.
            return status;
        }

        private bool IsNodeMatching(ViewErrorDetail details)
        {
            // Equals on strings is case-sensitive, so a view name of "online" would not match the
            // data source Online.
            return details.ViewName.Equals(NodeDetails.NodeViewDataSource.ToString());
        }
    }
}
