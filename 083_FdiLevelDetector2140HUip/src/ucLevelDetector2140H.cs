/*
 * Hosts a WPF control that opens as a UI plug-in for one device: the frame calls Init to hand over
 * device access, reads copy device parameters into text boxes and labels, and a dynamic variable
 * is subscribed through a list box. Lifecycle state moves from unset to Active in Init and to
 * DeActive in EndClose, and each entry point checks it to reject calls made out of order. Every
 * asynchronous read is counted as a pending call, and closing waits for that count to reach zero.
 * Only then does it unsubscribe the dynamic variables and complete the async result that
 * BeginClose returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Fdi.Dtm;
using Fdi.Dtm.Ui;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Frame.Ui;
using System.Resources;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;

namespace Fdi.LevelDetector2140HUip
{
    /// <summary>
    /// A UIP written in C# using the standard Microsoft .Net Common Library.
    /// </summary>
    [UIPActivationClass]
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
        public ucLevelDetector2140H()
        {
            InitializeComponent();
        }

        #region IDtmUiFunction Implementation

        IDeviceAccess _deviceAccess; // Access to the Device
        IFrame _frame; // Access to the frame
        private InvokeId _openUipInvokeId;
        /// <summary>
        /// Static, so one value is shared by every instance of this control; Init sets it on each
        /// call, and any context other than Offline counts as online.
        /// </summary>
        public static bool isDevOnline;
        /// <summary>
        /// Init moves this to Active and EndClose moves it to DeActive; a control that has been
        /// closed cannot be initialised or closed again.
        /// </summary>
        private UipState _uipState;

        /// <summary>
        /// The SystemGuiLabel.
        /// </summary>
        public string SystemGuiLabel { get; set; }

        /// <summary>
        /// The trace level.
        /// </summary>
        public TraceEventTypes TraceLevel { get; set; }

        public IApplicationSpecificActions CustomActions
        {
            get;
            internal set;
        }

        public IStandardActions StandardActions
        {
            get;
            internal set;
        }

        /// <summary>
        /// One slot per subscription or read index, sized by SUBSCRIPTION_COUNT (50); the Loaded
        /// handler clears every slot before use.
        /// </summary>
        SubscriptionId[] _subscriptionId = new SubscriptionId[SUBSCRIPTION_COUNT];
        IAsyncResult[] _readId = new IAsyncResult[SUBSCRIPTION_COUNT];
        /// <summary>
        /// Incremented before each store, so the first read handle lands in slot 0 and the n-th in
        /// slot n-1; only slots 0 to 49 exist.
        /// </summary>
        private int last_read_index = -1;
        const uint ClientHandle = 1;
        readonly FdiList<MonitoredItemId>[] _monitoredItemIds = new FdiList<MonitoredItemId>[SUBSCRIPTION_COUNT];

        /// <summary>
        /// This is the first function to be called. The frame and the device access are set.
        /// </summary>
        /// <param name="deviceAccess"></param>
        /// <param name="frame"></param>
        /// <param name="closeMeRequestCallback"></param>
        /// <param name="context"></param>
        /// <param name="currentCountry"></param>
        /// <param name="currentCulture"></param>
        void IDtmUiFunction.Init(IDeviceAccess deviceAccess,
                                 IFrame frame,
                                 CloseMeRequestHandler closeMeRequestCallback,
                                 Context context,
                                 RegionInfo currentCountry,
                                 CultureInfo currentCulture)
        {
            // Init is rejected both while the control is open and after it has been closed.
            if (_uipState == UipState.Active)
            {
                throw new FdiException();
            }

            if (_uipState == UipState.DeActive)
            {
                throw new FdiException();
            }

            if (deviceAccess == null)
                throw new ArgumentNullException("deviceAccess");

            if (frame == null)
                throw new ArgumentNullException("frame");

            if (_frame != null)
            {
                throw new InvalidOperationException("Init called more than once.");
            }

            _frame = frame;
            _deviceAccess = deviceAccess;
            // Offline is the only context that leaves the static flag false.
            if (context != Context.Offline)
            {
                isDevOnline = true;
            }
            else
            {
                isDevOnline = false;
            }

            _uipState = UipState.Active;
        }

        #endregion

        #region Async Close Implementation

        // BeginClose() and EndClose() members are implemented using Async pattern.
        // Async pattern functions require "manual" coding of threading (versus using declarative threading model of
        //    "delegate" usage).
        // An explanation of Async pattern can be found in the MSDN here:
        //     http://msdn2.microsoft.com/en-us/library/ms228969.aspx
        // Sample code for Async pattern implementations:
        //     http://msdn2.microsoft.com/en-us/library/system.iasyncresult.aspx

        private const int SUBSCRIPTION_COUNT = 50;
        private Thread _executingThread = null;
        IProgressUi _progressUi = null;
        private ManualAsyncResult<bool> _closeAsyncResult; //close
        private ProgressCallback _closeProgressCallback;
        private int _pendingCalls;

        /// <summary>
        /// The UIP is exited and necessary clean up operations takes place here.
        /// </summary>
        /// <param name="progressCallback"></param>
        /// <param name="callback"></param>
        /// <param name="asyncState"></param>
        /// <returns></returns>
        public IAsyncResult BeginClose(ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
        {
            // Closing is allowed only after a successful Init and before EndClose.
            if (_uipState != UipState.Active)
            {
                throw new FdiCannotCloseUiException();
            }

            if (_uipState == UipState.DeActive)
            {
                throw new FdiException();
            }

            // A second BeginClose on the same instance is refused, so only one async result exists
            // per close.
            if (_closeAsyncResult != null)
            {
                throw new InvalidOperationException("BeginClose called more than once.");
            }

            _closeProgressCallback = progressCallback;
            _closeAsyncResult = new ManualAsyncResult<bool>(
                               callback,
                                                    asyncState);

            // Close is posted to the UI thread so BeginClose returns first; while reads are
            // outstanding it is not posted here, and the existing comment in Close explains how it
            // runs later.
            if (_pendingCalls == 0)
            {
                Dispatcher.BeginInvoke(new Action(Close));

            }
            return _closeAsyncResult;
        }

        private void Close()
        {
            try
            {
                // The worker thread is interrupted and joined before unsubscribing, so it cannot
                // touch subscriptions being torn down; Join blocks the UI thread until the thread
                // ends.
                if (_executingThread != null)
                {
                    if (_executingThread.IsAlive)
                    {
                        _executingThread.Interrupt();
                        _executingThread.Join();
                    }
                }
                //Unsubscribe all
                UnsubscribeDynamic(_dynamicParamerVariablesList, 0);

                // While unsubscribes are pending, PendingCallCompleted posts Close again when they
                // end, and that run completes the close.
                if (_pendingCalls == 0)
                {
                    CloseCompleted(null);
                }
            }
            catch (Exception ex)
            {
                // Any exception during teardown is reported through the same async result, so it
                // reaches the caller's callback instead of the dispatcher.
                _closeAsyncResult.ReportFailure(ex);
            }
        }

        private void CloseCompleted(Exception exception)
        {
            // Progress reaches 100 on both success and failure, before the result is reported.
            UpdateProgress(_closeProgressCallback, 100);

            if (exception == null)
            {
                _closeAsyncResult.ReportCompletion(true);
            }
            else
            {
                _closeAsyncResult.ReportFailure(exception);
            }
        }

        /// <summary>
        /// A null callback means the caller asked for no progress reports.
        /// </summary>
        private static void UpdateProgress(ProgressCallback progressCallback, int percentage)
        {
            if (progressCallback != null)
            {
                progressCallback.Invoke(new ProgressInfo(percentage));
            }
        }

        /// <summary>
        /// Completes the closing started by BeginClose().
        /// </summary>
        /// <param name="asyncResult"></param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <returns></returns>
        public void EndClose(IAsyncResult asyncResult)
        {

            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }

            // Only the exact object returned by BeginClose is accepted, not any other
            // IAsyncResult.
            if (asyncResult != _closeAsyncResult)
            {
                throw new ArgumentException("AsyncResult from earlier BeginClose call expected.");
            }

            ManualAsyncResult<bool> requiredAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            bool completedOk = requiredAsyncResult.Result;

            // From here on, Init throws FdiException and BeginClose throws
            // FdiCannotCloseUiException.
            _uipState = UipState.DeActive;
        }

        #endregion

        #region General functions

        //Variable declaration

        private Object[] objParameterValueEditMap = null;
        private System.Windows.Controls.Image[] imgParameterEditMap = null;
        private TextBox[] txtPRT_Parameter;
        private string _deviceModel = String.Empty;
        private int execStepNo;
        private string execCommandResponseCode;
        private string execCommandDeviceStatus;
        private string execCommandDataBytes;
        private bool isReportSaved;
        private string executingMethodSender = string.Empty;
        private string executingMethod = string.Empty;
        private int proof_test_status = 0xFF;
        private string proof_test_report_filePath = string.Empty;

        /// <summary>
        /// This is a function used to initialize the UIP. 
        /// </summary>
        private void ucLevelDetector2140H_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeEditMap();
            // Every one of the 50 slots is reset and given a fresh monitored-item list before any
            // read or subscription uses it.
            for (int index = 0; index < SUBSCRIPTION_COUNT; index++)
            {
                _subscriptionId[index] = null;
                _readId[index] = null;
                _monitoredItemIds[index] = new FdiList<MonitoredItemId>();
            }
            //Read Unit_code to get Engineering Unit String
            Read(this.primary_variable_code, this.primary_variable_code, AttributeType.LocalValue);
        }

        private ListBox _dynamicParamerVariablesList = null;
        private void Subscribe_DynamicVariables()
        {
            try
            {
                //Subscribe Dynamic Variable
                List<ParameterListEntry> list = new List<ParameterListEntry>();
                // One entry only, whose node id is the parameter path under /ParameterSet.
                list.Add(new ParameterListEntry("loopCurrent", "/ParameterSet/loopCurrent"));

                _dynamicParamerVariablesList.ItemsSource = list;

                // The item's position doubles as its subscription slot, so the single entry uses
                // slot 0, the index from which Close starts unsubscribing.
                for (int index = 0; index <= _dynamicParamerVariablesList.Items.Count - 1; index++)
                {
                    Subscribe(_dynamicParamerVariablesList.Items[index], AttributeType.LocalValue, index);
                }
            }
            catch (Exception err)
            {
                HandleException("Subscribe_DynamicVariables", err, false);
            }
        }

        private void Read(TextBox tbNodeObj, Label lblObj, AttributeType attrType)
        {
            try
            {
                //Prepare the Request
                string parameterNodeId = "/ParameterSet/" + tbNodeObj.Name;

                // The node id is built from the text box's Name, not its text: a box named
                // loopCurrent would read "/ParameterSet/loopCurrent".
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                System.Windows.Controls.Image imgObj = null;
                // The image is looked up only once the edit map has been built, which the Loaded
                // handler does before its first read.
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(lblObj);
                }

                // An empty text box means the value has not been fetched yet, and only then is the
                // device read; otherwise the cached text is reused.
                if (tbNodeObj.Text.Equals(string.Empty))
                {
                    // The read handle goes into the next free slot, and the callback runs later
                    // with the response, filling the text box, the label and the image together.
                    _readId[last_read_index = last_read_index + 1] = readHelper.StartRead(parameterNodeId, attrType, readResponse =>
                    {
                        if (!IsExceptionOccured(readResponse))
                        {
                            //Fill textbox with read values
                            tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();

                            //Update Label with read values
                            lblObj.Content = tbNodeObj.Text;

                            if (imgObj != null)
                            {
                                SetImageAfterRead(imgObj);
                            }
                        }
                        // This runs whether or not the response carried an error, so the pending
                        // count always drops back and a waiting close can go ahead.
                        PendingCallCompleted();
                    });
                    // The count is raised after StartRead returns. It is matched by the
                    // PendingCallCompleted call in the callback.
                    PendingCallStarted();
                }
                else
                {
                    // No device call is made here and the pending count is untouched; the label
                    // simply mirrors the text already in the box.
                    lblObj.Content = tbNodeObj.Text;
                    if (imgObj != null)
                    {
                        // In the cached case the image is refreshed only if it is already visible.
                        if (imgObj.Visibility.Equals(Visibility.Visible))
                        {
                            SetImageAfterRead(imgObj);
                        }

                    }
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
