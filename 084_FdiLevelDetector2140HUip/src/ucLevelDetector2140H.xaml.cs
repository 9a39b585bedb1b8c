/*
 * Reads level-detector parameters from the device into a WPF control, lets the user edit the
 * scaled-output settings, writes them back one at a time, and shows live values through
 * subscriptions. Init stores the device access and frame, and the Loaded handler builds the edit
 * map, resets the subscription slots and starts the first reads. Reads, writes and subscriptions
 * go through helper objects whose callbacks fill text boxes and swap status images. Each
 * asynchronous call raises a shared pending-call counter, and a requested close waits for that
 * counter to reach zero. Save starts a write sequence driven by the writeID text box, and text
 * boxes named after device parameters hold raw values whose TextChanged handlers update labels and
 * the tank image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Fdi.DataTypes;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.Frame.Ui;

namespace Fdi.LevelDetector2140HUip
{
  [UIPActivationClass]
  public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
    #region Private
    /// <summary>
    /// Sets the bound of the loop in the Loaded handler that resets the three per-slot arrays
    /// below; those arrays are created with a literal 20, so the two sizes must stay equal.
    /// </summary>
    private const int SUBSCRIPTION_COUNT = 20;    
    /// <summary>
    /// Passed as the client handle of every monitored item that CreateMonitoredItemSpecifier
    /// builds.
    /// </summary>
    private const uint ClientHandle = 1;
    private IFrame _frame;
    private DeviceAccess.IDeviceAccess _deviceAccess;
    private InvokeId _openUipInvokeId;
    /// <summary>
    /// Close interrupts and joins this thread when it is still alive, before any subscription is
    /// removed.
    /// </summary>
    private Thread _executingThread;
    private IProgressUi _progressUi;
    /// <summary>
    /// Non-null once BeginClose has run; PendingCallCompleted checks it to decide whether the last
    /// finished call should post Close.
    /// </summary>
    private ManualAsyncResult<bool> _closeAsyncResult;
    private ProgressCallback _closeProgressCallback;
    /// <summary>
    /// Number of device calls in flight: each Start call is followed by PendingCallStarted, and its
    /// callback ends with PendingCallCompleted.
    /// </summary>
    private int _pendingCalls = 0;
    /// <summary>
    /// Static, so one value is shared by every instance; Init sets it from the context and every
    /// NodeSpecifier built here receives it.
    /// </summary>
    public static Boolean isDevOnline = false;
    /// <summary>
    /// Slot of the most recent read handle in _readId; each read pre-increments it, so starting at
    /// -1 puts the first read in slot 0, and CancelAllRead sets it back to -1.
    /// </summary>
    private int last_read_index = -1;
    /// <summary>
    /// Slot i holds the subscription for item i of _dynamicParamerVariablesList;
    /// DataChangeCallbackDynamic compares incoming ids against slots 0 to 3 to find the target
    /// control.
    /// </summary>
    private DeviceAccess.SubscriptionId[] _subscriptionId = new DeviceAccess.SubscriptionId[20];
    private IAsyncResult[] _readId = new IAsyncResult[20];
    /// <summary>
    /// Monitored item ids per subscription slot, filled by Subscribe and handed to StartUnsubscribe
    /// when the slot is torn down.
    /// </summary>
    private readonly FdiList<DeviceAccess.MonitoredItemId>[] _monitoredItemIds = new FdiList<DeviceAccess.MonitoredItemId>[20];
    private UipState _uipState;
    /// <summary>
    /// Element i here is the editable control whose status image is element i of
    /// imgParameterEditMap; both stay null until InitializeEditMap runs in the Loaded handler.
    /// </summary>
    private object[] objParameterValueEditMap = null;
    private Image[] imgParameterEditMap = null;
    /// <summary>
    /// Created by variable_code_TextChanged; the index of each item is the subscription slot used
    /// for that parameter.
    /// </summary>
    private ListBox _dynamicParamerVariablesList = null;

    /// <summary>
    /// Tank pictures for the current sensor state; process_tankImageSet replaces both names from
    /// the density range and output mode, and the sensor-state handler picks one.
    /// </summary>
    private string _uncoveredImageFile = "High Level uncovered - Image3B.jpg";
    private string _coveredImageFile = "High Level covered - Image4B.jpg";
    #endregion

    public ucLevelDetector2140H()
    {
      InitializeComponent();
    }

    #region IDtmUiFunction Members
    public string SystemGuiLabel { get; set; }

    public TraceEventTypes TraceLevel { get; set; }

    /// <summary>
    /// Accepts one initialisation per instance: an Active or DeActive state, a null argument or an
    /// already stored frame throws. The offline context sets the online flag false, and any other
    /// context sets it true.
    /// </summary>
    void IDtmUiFunction.Init(DeviceAccess.IDeviceAccess deviceAccess, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Context context, RegionInfo currentCountry, CultureInfo currentCulture)
    {
      // Framework's infrastructure  will not send Init() call unless Close() has been called.
      if (_uipState == UipState.Active)
        throw new FdiException();

      // Framework's infrastructure will not send Init() call unless DeInit() has been called.
      if (_uipState == UipState.DeActive)
        throw new FdiException();

      if (deviceAccess == null)
        throw new ArgumentNullException("deviceAccess");

      if (frame == null)
        throw new ArgumentNullException("frame");

      // _frame is only assigned here, so a second Init call fails at this check.
      if (_frame != null)
        throw new InvalidOperationException("Init called more than once.");
      _frame = frame;
      _deviceAccess = deviceAccess;

      if (context == Context.OfflineContext)
        isDevOnline = false;
      else
        isDevOnline = true;

      _uipState = UipState.Active;
    }

    /// <summary>
    /// Valid only in the Active state and only once. It stores the progress callback and a fresh
    /// result; Close is posted now if no call is pending, otherwise PendingCallCompleted posts it
    /// when the counter falls to zero.
    /// </summary>
    public IAsyncResult BeginClose(ProgressCallback progressCallback, AsyncCallback callback, object asyncState)
    {
      if (_uipState != UipState.Active)
        throw new FdiCannotCloseUiException();

      // Framework's infrastructure  will not send Close() call unless dispose() has been called.
      if (_uipState == UipState.DeActive)
        throw new FdiException();

      if (_closeAsyncResult != null)
        throw new InvalidOperationException("BeginClose called more than once.");
      _closeProgressCallback = progressCallback;
      var closeAsyncResult = _closeAsyncResult = new ManualAsyncResult<bool>(callback, asyncState);
      // With calls still running, closing now would tear down subscriptions under their callbacks,
      // so the post is left to PendingCallCompleted.
      if (_pendingCalls == 0)
        Dispatcher.BeginInvoke(new Action(Close));
      return closeAsyncResult;
    }

    /// <summary>
    /// Usually runs twice. The first run starts unsubscribing, which raises the pending counter, so
    /// completion is skipped; when those calls end, PendingCallCompleted posts Close again, the
    /// delete callbacks have cleared the slots, no new calls start, and CloseCompleted runs.
    /// </summary>
    private void Close()
    {
      try
      {
        if (_executingThread != null && _executingThread.IsAlive)
        {
          _executingThread.Interrupt();
          _executingThread.Join();
        }

        // When the list was never created, the null access is caught inside UnsubscribeDynamic and
        // shown in the status label, and closing continues.
        UnsubscribeDynamic(_dynamicParamerVariablesList, 0);

        // While calls are still pending, PendingCallCompleted posts Close again when they end.
        if (_pendingCalls == 0)
          CloseCompleted(null);
      }
      catch (Exception ex)
      {
        _closeAsyncResult.ReportFailure(ex);
      }
    }

    /// <summary>
    /// Reports 100 percent first, then completes or fails the result that BeginClose returned.
    /// </summary>
    void CloseCompleted(Exception exception)
    {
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
    /// Does nothing when no progress callback was supplied to BeginClose.
    /// </summary>
    private static void UpdateProgress(ProgressCallback progressCallback, int percentage)
    {
      if (progressCallback != null)
      {
        progressCallback(new ProgressInfo(percentage));
      }
    }

    /// <summary>
    /// Accepts only the exact result object that BeginClose returned. Afterwards the state is
    /// DeActive, so later Init and BeginClose calls on this instance throw.
    /// </summary>
    public void EndClose(IAsyncResult asyncResult)
    {
      if (asyncResult == null)
        throw new ArgumentNullException("asyncResult");
      if (asyncResult != _closeAsyncResult)
        throw new ArgumentException("AsyncResult from earlier BeginClose call expected.");

      var ar = (ManualAsyncResult<bool>)asyncResult;
      var value = ar.Result;

      // Set the Dtm UI state as de-active
      _uipState = UipState.DeActive;
    }

    public IApplicationSpecificActions CustomActions { get; internal set; }
    public IStandardActions StandardActions { get; internal set; }
    #endregion

    #region UIP general functions

     /// <summary>
     /// The edit map must be built before any read, because the Read overloads find status images
     /// through it. Only write protection and the primary-variable code are read here; the rest
     /// follow once the code arrives and variable_code_TextChanged runs.
     /// </summary>
     private void ucLevelDetector2140H_Loaded(object sender, RoutedEventArgs e)
    {
      InitializeEditMap();                                       // To keep track of edited values for write

      for (var subscriptionIndex = 0; subscriptionIndex < SUBSCRIPTION_COUNT; subscriptionIndex++)
      {
        _subscriptionId[subscriptionIndex] = null;
        _readId[subscriptionIndex] = null;
        _monitoredItemIds[subscriptionIndex] = new FdiList<DeviceAccess.MonitoredItemId>();
      }

      // The same box is passed twice, so the value lands only in write_protect, which
      // IsWriteProtectEnabled later compares with "Enabled".
      Read(write_protect, write_protect, DeviceAccess.AttributeType.Enumeration);
      Read(primary_variable_code, primary_variable_code, DeviceAccess.AttributeType.VariableValue);
    }

    /// <summary>
    /// Builds the four live parameters and subscribes each one separately. Their list order fixes
    /// the slots that DataChangeCallbackDynamic decodes: 0 is scaledVariableValue, 1
    /// sensorState_dv, 2 percentRange and 3 outputSensFreq.
    /// </summary>
    private void Subscribe_DynamicVariables()
    {
      try
      {
        List<ParameterListEntry> lstDynamicParameter1 = new List<ParameterListEntry>();
        lstDynamicParameter1.Add(new ParameterListEntry("scaledVariableValue", "/ParameterSet/scaledVariableValue"));
        lstDynamicParameter1.Add(new ParameterListEntry("sensorState_dv", "/ParameterSet/sensorState_dv"));
        lstDynamicParameter1.Add(new ParameterListEntry("percentRange", "/ParameterSet/percentRange"));
        lstDynamicParameter1.Add(new ParameterListEntry("outputSensFreq", "/ParameterSet/outputSensFreq"));

        _dynamicParamerVariablesList.ItemsSource = lstDynamicParameter1;

        // Each item index doubles as its subscription slot, so the ids end up in
        // _subscriptionId[0] to [3].
        for (var listBoxIndex = 0; listBoxIndex <= (_dynamicParamerVariablesList.Items.Count) - 1; listBoxIndex++)
        {
          Subscribe(_dynamicParamerVariablesList.Items[listBoxIndex], DeviceAccess.AttributeType.VariableValue, listBoxIndex);
        }
      }
      catch(Exception ex)
      {
        HandleException("Subscribe_DynamicVariables", ex);
      }
    }

    /// <summary>
    /// tbNodeObj holds the raw device value and serves as a cache: when it is empty the node named
    /// after the box is read from the device, otherwise its text is copied without a device call.
    /// Controls absent from the edit map get no image update.
    /// </summary>
    void Read(TextBox tbNodeObj, TextBox tbObj, DeviceAccess.AttributeType attrType)
	{
      try
      {
        var nodePath = "/ParameterSet/" + tbNodeObj.Name;
        var _helper = new ReadHelper(Dispatcher, _deviceAccess);
        Image imgObj = null;
        if(objParameterValueEditMap != null)
          imgObj = GetEditMappedImage(tbObj);
        if(tbNodeObj.Text.Equals(string.Empty))
        {
          // The handle is stored so that CancelAllRead can cancel this read later.
          _readId[++last_read_index] = _helper.StartRead(nodePath, attrType, delegate(ReadResponse readResponse)
            {
              // On a failed read both boxes and the image stay as they were, but the pending
              // counter is still decremented below.
              if(IsExceptionOccured(readResponse).Equals(false))
              {
                tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();                           // Setting tbNodeObj textbox with read value.
                if(tbObj.Name != tbNodeObj.Name)
                  tbObj.Text = tbNodeObj.Text;                                                           // Setting tbObj textbox with read value in case of textbox
                if(imgObj != null)
                  SetImageAfterRead(imgObj);                                                             // Setting image and text box value only if read successfull.								
              }
              
              PendingCallCompleted();
            });
            // In case of an async read the count increasing method is called prior to read to ensure completion of read.
          PendingCallStarted();
        }
        else
        {
          // Cached path: no device call and no counter change; the image is refreshed only if it
          // is currently visible.
          if(tbObj.Name != tbNodeObj.Name)
            tbObj.Text = tbNodeObj.Text;                               // Setting tbObj textbox with read value in case of textbox present above subscription node list in UI
          if(imgObj != null && imgObj.Visibility.Equals(Visibility.Visible))
            SetImageAfterRead(imgObj);		 
        }
      }
      catch(Exception)
      {
      }
    }

    /// <summary>
    /// Reads the named node every time, with no cache check, and writes the trimmed result straight
    /// into tbObj.
    /// </summary>
    void Read(string strNodeObj, TextBox tbObj, DeviceAccess.AttributeType attrType)  
    {
      try
      {   
        var nodePath = "/ParameterSet/" + strNodeObj;
        var _helper = new ReadHelper(Dispatcher, _deviceAccess);
        Image imgObj = null;
        if (objParameterValueEditMap != null)
          imgObj = GetEditMappedImage(tbObj);
        _readId[++last_read_index] = _helper.StartRead(nodePath, attrType, delegate(ReadResponse readResponse)
        {
          if ((IsExceptionOccured(readResponse)).Equals(false))
          {
            tbObj.Text = ReadResults(readResponse.ReadResults).Trim();
            if (imgObj != null)
              SetImageAfterRead(imgObj);                           // Setting image only if read successfull.
          }
          PendingCallCompleted();
        });
        // In case of an async read the count increasing method is called prior to read to ensure completion of read.
        PendingCallStarted();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Reads an enumeration into a pair of combo boxes; tbNodeObj caches the display text, and the
    /// combos are filled from a fixed list before the text is selected.
    /// </summary>
    void Read(TextBox tbNodeObj, ComboBox cmbObj, ComboBox cmbIndexObj, DeviceAccess.AttributeType attrType)
    {
      try
      {   
        var nodePath = "/ParameterSet/" + tbNodeObj.Name ;
        var _helper = new ReadHelper(Dispatcher, _deviceAccess);
        Image imgObj = null;
        if (objParameterValueEditMap != null)
          imgObj = GetEditMappedImage(cmbObj);
        if (tbNodeObj.Text.Equals(string.Empty))
        {
          _readId[++last_read_index] = _helper.StartRead(nodePath, attrType, delegate(ReadResponse readResponse)
          {
            if (IsExceptionOccured(readResponse).Equals(false))
            {
              tbNodeObj.Text = (ReadResults(readResponse.ReadResults)).Trim();
              ReadEnumValues(tbNodeObj, cmbObj, cmbIndexObj);
              // For string items with no value path, SelectedValue is the item itself, so this
              // selects the entry whose text equals the read value.
              cmbObj.SelectedValue = tbNodeObj.Text;
              // This runs after the selection is set, so the edit marker that the selection change
              // may have shown is hidden again.
              if (imgObj != null)
                SetImageAfterRead(imgObj);                //Setting image only if read successfull.
            }
            PendingCallCompleted();
          });
          // In case of an async read the count increasing method is called prior to read to ensure completion of read.
          PendingCallStarted();
        }
        else
        {
          ReadEnumValues(tbNodeObj, cmbObj, cmbIndexObj);
          cmbObj.SelectedValue = tbNodeObj.Text;
          if (imgObj != null && (imgObj.Visibility).Equals(Visibility.Visible))
            SetImageAfterRead(imgObj);
        }
      }
      catch(Exception)
      {
      }
    }

    /// <summary>
    /// To populate the combobox based on the node json having enumerated options.
    /// </summary>
    /// <param name="tbNodeObj"></param>
    /// <param name="cmbObj"></param>
    /// <param name="cmbIndexObj"></param>
    void ReadEnumValues(TextBox tbNodeObj, ComboBox cmbObj, ComboBox cmbIndexObj)
    {
      // Fills the combos only while they are empty, so repeated reads keep the list already built.
      string enumValues = string.Empty;
      if (cmbObj.Items.Count.Equals(0))
      {
        switch (tbNodeObj.Name)
        {
          case "primary_variable_assign":
            // Entries are separated by '¤' and each pairs display text with a code by '¦', for
            // example "Sensor Frequency¦2" gives "Sensor Frequency" and "2".
            enumValues = "Output State¦0¤Sensor Frequency¦2¤Scaled Variable¦5¤";
            break;
        }
        PopulateEnumList(cmbObj, cmbIndexObj, enumValues);
      }
    }

	/// <summary>
	/// Fills two parallel combos, so position i of cmbIndex holds the code for the text at position
	/// i of cmbValue. Trimming the group delimiter first drops the trailing '¤', which would
	/// otherwise leave an empty final entry; three entries yield three items in each combo.
	/// </summary>
	void PopulateEnumList(ComboBox cmbValue, ComboBox cmbIndex, string valueList)
	{
      char[] delimiterGroup = { '¤' };
      string[] pairList = null;
      string[] datapair = null;
      char[] delimiterPair = { '¦' };
      pairList = valueList.Trim(delimiterGroup).Split(delimiterGroup);
      cmbValue.Items.Clear();
		  cmbIndex.Items.Clear();
		  foreach (var pair in pairList)
		  {
          datapair = pair.Split(delimiterPair);
          cmbValue.Items.Add(datapair[0].Trim());
          cmbIndex.Items.Add(datapair[1].Trim());
		  }
	}

    /// <summary>
    /// One step of the save sequence. The value is sent only when its status image is visible,
    /// meaning edited or rejected, and the text is non-empty; otherwise writeID advances at once.
    /// After a good write, ReadAfterWrite checks the device and advances writeID.
    /// </summary>
    void Write(TextBox tbNodeObj, TextBox tbObj, string writeDataType)
	{
      try
      {
        var nodePath = "/ParameterSet/" + tbNodeObj.Name;
        var imgObj = GetEditMappedImage(tbObj);
        if (imgObj.Visibility.Equals(Visibility.Visible) && (!tbObj.Text.Equals(string.Empty)))
        {
          var nodeSpecifier = new DeviceAccess.NodeSpecifier(nodePath, isDevOnline);
          // A null result means the text did not convert to the requested type, for example
          // "1.2.3" as Float.
          var dataValue = ConvertToFdiDataValue(tbObj.Text, writeDataType);
          if(dataValue != null)
          {
            var writeSpecifier = new DeviceAccess.WriteSpecifier(nodeSpecifier, dataValue);
            var _helper = new WriteHelper(Dispatcher, _deviceAccess);
              _helper.StartWrite(new FdiList<DeviceAccess.WriteSpecifier> { writeSpecifier }, delegate(WriteResponse writeResponse)
            {
              if (IsExceptionOccured(writeResponse))
              {
                HandleException("Write", writeResponse);
              }
              else
              {
                // Emptying the cache box means that if the read-back fails, the next cached Read
                // of this node goes to the device instead of reusing the old value.
                tbNodeObj.Text = string.Empty;
                ReadAfterWrite(tbNodeObj, tbObj, DeviceAccess.AttributeType.VariableValue);          // Reading parameter again to post-verify that the device was updated correctly
              }
              PendingCallCompleted();
            });
            // In case of an async read the count increasing method is called prior to read to ensure completion of read.
            PendingCallStarted();
          }
		  else
          {
            if (imgObj != null)
              SetImageOutOfLimit(imgObj);
              // Raising writeID re-enters writeID_TextChanged, which starts the next step.
              writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
          }
        }
		else         // Not Edited
		{
          writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
        }
      }
      catch(Exception ex)
      { }
    }

    /// <summary>
    /// Reads the node again after a write and compares it with what the user entered. Numeric
    /// values are compared as doubles, so an entry of "1.5" matches a device value of "1.50";
    /// otherwise the trimmed strings must match. A match hides the marker, a mismatch shows the
    /// out-of-range marker.
    /// </summary>
    void ReadAfterWrite(TextBox tbNodeObj, TextBox tbObj, DeviceAccess.AttributeType attrType)
    {
      try
      {   
        var numCheck = 0.0;
        var nodePath = "/ParameterSet/" + tbNodeObj.Name;
        var _helper = new ReadHelper(Dispatcher, _deviceAccess);
        Image imgObj = null;

        if (objParameterValueEditMap != null)
          imgObj = GetEditMappedImage(tbObj);

        _readId[++last_read_index] = _helper.StartRead(nodePath, attrType, delegate(ReadResponse readResponse)
        {
          if (IsExceptionOccured(readResponse).Equals(false))
          {
            tbNodeObj.Text = (ReadResults(readResponse.ReadResults)).Trim();
            if (double.TryParse(tbNodeObj.Text, out numCheck))
            {
              if ((Convert.ToDouble(tbObj.Text.Trim())).Equals(Convert.ToDouble(tbNodeObj.Text)))
              {
                tbObj.Text = tbNodeObj.Text;
                if (imgObj != null)
                  SetImageAfterRead(imgObj);
              }
              else
              {
                if (imgObj != null)
                  SetImageOutOfLimit(imgObj);
              }
            }
            else
            {
              if ((tbObj.Text.Trim()).Equals(tbNodeObj.Text))
              {
                tbObj.Text = tbNodeObj.Text;
                if (imgObj != null)
                  SetImageAfterRead(imgObj);
              }
              else
              {
                if (imgObj != null)
                  SetImageOutOfLimit(imgObj);
              }
            }
            // Only a successful read-back advances the sequence here; this is where a written
            // parameter hands on to the next step.
            writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
          }
          PendingCallCompleted();
        });
        // In case of an async read the count increasing method is called prior to read to ensure completion of read.
        PendingCallStarted();
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// Sends the code at the combo's selected position, not its text: choosing "Scaled Variable" at
    /// position 2 sends "5" as UInt16. Nothing is sent when the marker is hidden or nothing is
    /// selected. A failed write re-enables Save and does not advance writeID.
    /// </summary>
    void Write(TextBox tbNodeObj, TextBox tbAssignObj, ComboBox cmbObj, ComboBox cmbIndexObj, string writeDataType)
    {
      var nodePath = "/ParameterSet/" + tbNodeObj.Name;
      var imgObj = GetEditMappedImage(cmbObj);
      if ((imgObj.Visibility).Equals(Visibility.Visible) && cmbObj.SelectedIndex >= 0)
      {
        var nodeSpecifier = new DeviceAccess.NodeSpecifier(nodePath, isDevOnline);
        var dataValue = ConvertToFdiDataValue(cmbIndexObj.Items[cmbObj.SelectedIndex].ToString(), writeDataType);
        var writeSpecifier = new DeviceAccess.WriteSpecifier(nodeSpecifier, dataValue);
        var _helper = new WriteHelper(Dispatcher, _deviceAccess);
        _helper.StartWrite(new FdiList<DeviceAccess.WriteSpecifier> { writeSpecifier }, delegate(WriteResponse writeResponse)
        {
          if (IsExceptionOccured(writeResponse))
          {
            HandleException("Write", writeResponse);
            btnSave.IsEnabled = true;
          }
          else
          {
            // Stores the sent code in the node box and the display text in the assign box, so both
            // caches match the device without another read.
            tbNodeObj.Text = cmbIndexObj.Items[cmbObj.SelectedIndex].ToString();
            tbAssignObj.Text = cmbObj.Text;
            // Runs only when the primary-variable code was written while the scaled-output canvas
            // is visible, because the range units depend on the chosen variable.
            if ((tbNodeObj.Name).Equals("primary_variable_code") && (canvasScaledOutput.Visibility).Equals(Visibility.Visible))      // In case of PV assignment change.
            {
              // Emptying the range boxes makes the two Read calls below fetch from the device,
              // since that overload only reads when its node box is empty.
              upperRange_value.Text = string.Empty;
              lowerRange_value.Text = string.Empty;
              // Shows the invalid marker until each range read succeeds, so IsPageReadComplete
              // refuses Save in the meantime.
              SetImagesBeforeRead(imgParameterName_upperRange_value_scaledOutput, Visibility.Visible);
              SetImagesBeforeRead(imgParameterName_lowerRange_value_scaledOutput, Visibility.Visible);
              // Code 0 has no units, code 2 uses Hz, and code 5 uses the scaled-variable units
              // behind a '*'.
              switch(primary_variable_code.Text)                                                                                        
              {
                case "0":
                  lblParameterValue_upperRange_range_units_scaledOutput.Content = string.Empty;
                  lblParameterValue_lowerRange_range_units_scaledOutput.Content = string.Empty;
                  break;
                case "2":
                  lblParameterValue_upperRange_range_units_scaledOutput.Content = "Hz";
                  lblParameterValue_lowerRange_range_units_scaledOutput.Content = "Hz";
                  break;
                case "5":
                  lblParameterValue_upperRange_range_units_scaledOutput.Content = "*" + scaledVariableValue_eu.Text;
                  lblParameterValue_lowerRange_range_units_scaledOutput.Content = "*" + scaledVariableValue_eu.Text;
                  break;
              }
              Read(upperRange_value, txtParameterValue_upperRange_value_scaledOutput, DeviceAccess.AttributeType.VariableValue);
              Read(lowerRange_value, txtParameterValue_lowerRange_value_scaledOutput, DeviceAccess.AttributeType.VariableValue);
            }
            if (imgObj != null)
              SetImageAfterRead(imgObj);
            writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
          }
          PendingCallCompleted();
        });
        // In case of an async write the count increasing method is called prior to read to ensure completion of write.
        PendingCallStarted();
      }
	  else
		{
        // Not edited, so the step is skipped and the sequence moves on.
        writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
      }
    }
    #endregion

    /// <summary>
    /// WriteID_TextChanged is used to sequentially initiate the write call so as to ensure
    /// asynchroneous sequential write. The check for the changed value for every
    /// parameter listed in switch case is managed with the rearrangement of read call
    /// after the write call for the same parameter in write the helper function to ensure
    /// completion of write.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void writeID_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Empty text ends the sequence: step 9 or CancelAllWrite sets it, and this closes the prompt
      // and re-enables Save.
      if (writeID.Text.Equals(string.Empty))
      {
        CloseActionPromptWindow();                         // After write has been completed.
        return;
      }
      ShowActionPrompt("Sending data to device...");    // prior to write.
      // Every step ends by raising writeID, which fires this handler again. Save sets "0", steps 0
      // to 8 each handle one parameter, and step 9 empties the box, so one save walks through ten
      // handler calls.
      switch (Convert.ToInt16(writeID.Text))
      {
        case 0:
          Write(scaled_point_x_1, txtParameterValue_scaled_point_x_1_scaledOutput, "Float");
          break;
        case 1:
          Write(scaled_point_x_2, txtParameterValue_scaled_point_x_2_scaledOutput, "Float");
          break;
        case 2:
          Write(scaled_point_y_1, txtParameterValue_scaled_point_y_1_scaledOutput, "Float");
          break;
        case 3:
          Write(scaled_point_y_2, txtParameterValue_scaled_point_y_2_scaledOutput, "Float");
          break;
        case 4:
          Write(scaled_units_string_short, txtParameterValue_scaled_units_string_short_scaledOutput, "String");
          break;
        case 5:
          // Copies the entered units into the live-value caption before the primary variable is
          // written, so the caption matches what was just sent in step 4.
          scaledVariableValue_eu.Text = txtParameterValue_scaled_units_string_short_scaledOutput.Text;
          lblParameterValue_scaledVariableValue_scaledOutput.Content = scaledVariableValue.Text + " *" + scaledVariableValue_eu.Text;
          Write(primary_variable_code, primary_variable_assign, cmbParameterAssign_pv_scaledVariableValue, cmbParameterIndex_pv, "UInt16");
          break;
        case 6:
          Write(upperRange_value, txtParameterValue_upperRange_value_scaledOutput, "Float");
          break;
        case 7:
          Write(lowerRange_value, txtParameterValue_lowerRange_value_scaledOutput, "Float");
          break;
        case 8:
          // Showing the marker makes Write treat the offset as edited, so step 8 always sends it.
          imgParameterName_scaled_offset.Visibility = Visibility.Visible;
          Write(scaled_offset, scaled_offset, "Float");
          break;
        case 9:  
          writeID.Text = string.Empty;
          break;
      }
    }

    /// <summary>
    /// Returns true and warns the user when the write-protect value read at load is "Enabled"; any
    /// other text, including empty, allows saving.
    /// </summary>
    bool IsWriteProtectEnabled()
    {
      var retVal = false;
      if ((write_protect.Text).Equals("Enabled"))
      {
        _frame.FrameUi.ShowMessageBox(@"The security switch is enabled. This prevents any configuration changes from being made to the device. To disable security, move the switch located on the device to the disabled position.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        retVal = true;
      }
      return retVal;
    }

    /// <summary>
    /// Disables Save while the prompt is shown, so a second save cannot start over a running
    /// sequence.
    /// </summary>
    void ShowActionPrompt(string actionPrompt)
    {
      btnSave.IsEnabled = false;
      lblActionPrompt.Content = actionPrompt;
      canvasActionPrompt.Visibility = Visibility.Visible;
    }

    void CloseActionPromptWindow()
    {
      canvasActionPrompt.Visibility = Visibility.Hidden;
      btnSave.IsEnabled = true;
      lblActionPrompt.Content = string.Empty;
  }
  /// <summary>
  /// Each typed character must parse as an int, so only digits pass, and '.' passes only when the
  /// box has none yet. An accepted key marks the field as edited.
  /// </summary>
  private void txtParameterValue_Float_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
      var num = 0;
      Image imgObj = null;
      if ((e.Text).Equals("."))
      {
        if (((TextBox)sender).Text.Contains("."))
          e.Handled = true;
      }
      else
      {
        if ((int.TryParse(e.Text, out num)).Equals(false))
          e.Handled = true;
      }
      if (e.Handled.Equals(false))
      {
        imgObj = GetEditMappedImage((TextBox)sender);
        if (imgObj != null)
        {
          // SetImageAfterRead loads the edit icon but hides the image, so visibility has to be set
          // after it.
          SetImageAfterRead(imgObj);
          imgObj.Visibility = Visibility.Visible;
          btnSave.IsEnabled = true;
        }
      }
    }

    /// <summary>
    /// For text fields, any typed character marks the field as edited and enables Save.
    /// </summary>
    private void txtParameterValue_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
      Image imgObj = null;
      imgObj = GetEditMappedImage((TextBox)sender);
      if (imgObj != null)
      {
        SetImageAfterRead(imgObj);
        imgObj.Visibility = Visibility.Visible;
        btnSave.IsEnabled = true;
      }
    }

    /// <summary>
    /// Delete and Backspace do not raise PreviewTextInput, so they are caught here to mark the
    /// field as edited too.
    /// </summary>
    private void txtParameterValue_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      Image imgObj = null;
      if (((e.Key).Equals(System.Windows.Input.Key.Delete)) || ((e.Key).Equals(System.Windows.Input.Key.Back)))
      {
        imgObj = GetEditMappedImage((TextBox)sender);
        if (imgObj != null)
        {
          SetImageAfterRead(imgObj);
          imgObj.Visibility = Visibility.Visible;
          btnSave.IsEnabled = true;
        }
      }
    }

    /// <summary>
    /// A selection change, including one set by a read, shows the marker; the combo Read overload
    /// hides it again afterwards.
    /// </summary>
    private void cmbParameterValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      Image imgObj = null;
      imgObj = GetEditMappedImage((ComboBox)sender);
      if (imgObj != null)
        imgObj.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Function used to alter the tank image displayed based on the level status shown in the tank.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void sensorState_dv_TextChanged(object sender, TextChangedEventArgs e)
    {
      // The sensor state is treated as a threshold: "0.00" picks the uncovered picture and "1.00"
      // the covered one.
      if (!(sensorState_dv.Text).Equals(string.Empty))
      {
        if (Convert.ToDouble(sensorState_dv.Text) < 0.5)
          setTankImage(_uncoveredImageFile);
        else
          setTankImage(_coveredImageFile);
      }
    }

    /// <summary>
    /// Waits until both mode and density are known. The three listed density ranges use high- or
    /// low-level pictures depending on "Dry On"; any other range uses the sand pictures. It then
    /// redraws at once if the sensor state is known.
    /// </summary>
    private void process_tankImageSet()
    {
      if ((!(currOutOpMode.Text).Equals(string.Empty)) && (!(mediaDensitySel.Text).Equals(string.Empty)))
      {
        if (mediaDensitySel.Text.Equals("0.4 - 0.6 SG") || mediaDensitySel.Text.Equals("0.5 - 0.9 SG") || mediaDensitySel.Text.Equals("0.8 - 1.3 SG"))
        {
          if (currOutOpMode.Text.Equals("Dry On"))
          {
            _coveredImageFile = "High Level covered - Image4B.jpg";
            _uncoveredImageFile = "High Level uncovered - Image3B.jpg";
          }
          else
          {
            _coveredImageFile = "Low Level covered - Image5B.jpg";
            _uncoveredImageFile = "Low Level uncovered - Image6B.jpg";
          }
        }
        else
        {
          _coveredImageFile = "Sand Covered - Image1B.jpg";
          _uncoveredImageFile = "Sand uncovered - Image2B.jpg";
        }
        if (!(sensorState_dv.Text).Equals(string.Empty))
        {
          if (Convert.ToDouble(sensorState_dv.Text) < 0.5)
            setTankImage(_uncoveredImageFile);
          else
            setTankImage(_coveredImageFile);
        }
      }
    }

    /// <summary>
    /// To set the regarding tank image displayed based on the level status.
    /// </summary>
    /// <param name="tankImageFile"></param>
    private void setTankImage(string tankImageFile)
    {
      // Loads a picture by relative URI while ignoring the image cache; any failure is shown in
      // the status label.
      try
      {
        var bi = new BitmapImage();
        bi.BeginInit();
        bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        bi.UriSource = new Uri(tankImageFile, UriKind.Relative);
        bi.EndInit();
        imgTankRightSide.Source = bi;
      }
      catch (Exception ex)
      {
        HandleException("setTankImage(" + tankImageFile + ")", ex);
      }
    }

    /// <summary>
    /// Functions used for the dyamic tank image rendering.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void mediaDensitySel_TextChanged(object sender, TextChangedEventArgs e)
    {
      process_tankImageSet();
    }

    private void currOutOpMode_TextChanged(object sender, TextChangedEventArgs e)
    {
      process_tankImageSet();
    }

    /// <summary>
    /// Position matters: indexes 0 to 7 are the fields the read and save checks cover, and index 8,
    /// scaled_offset, is left out of those checks.
    /// </summary>
    private void InitializeEditMap()                             // To keep track of edited values for write in combination with writeID.
    {

      objParameterValueEditMap = new object[] { txtParameterValue_scaled_point_x_1_scaledOutput, txtParameterValue_scaled_point_x_2_scaledOutput, txtParameterValue_scaled_point_y_1_scaledOutput, txtParameterValue_scaled_point_y_2_scaledOutput, txtParameterValue_scaled_units_string_short_scaledOutput, txtParameterValue_upperRange_value_scaledOutput, txtParameterValue_lowerRange_value_scaledOutput, cmbParameterAssign_pv_scaledVariableValue, scaled_offset };

      imgParameterEditMap = new Image[] { imgParameterName_scaled_point_x_1_scaledOutput, imgParameterName_scaled_point_x_2_scaledOutput, imgParameterName_scaled_point_y_1_scaledOutput, imgParameterName_scaled_point_y_2_scaledOutput, imgParameterName_scaled_units_string_short_scaledOutput, imgParameterName_upperRange_value_scaledOutput, imgParameterName_lowerRange_value_scaledOutput, imgParameterName_pv_scaledVariableValue, imgParameterName_scaled_offset };
    }

    /// <summary>
    /// Loads "invalid value.ico", the marker IsPageReadComplete looks for in the image source to
    /// tell that a value is still unread.
    /// </summary>
    private void SetImagesBeforeRead(Image img, Visibility visibility)
    {
      img.ToolTip = null;
      var imgSource = "invalid value.ico";
      BitmapImage bmpImage = null;
      bmpImage = new BitmapImage();
      bmpImage.BeginInit();
      bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
      bmpImage.UriSource = new Uri(imgSource, UriKind.Relative);
      bmpImage.EndInit();
      img.Source = bmpImage;
      img.Visibility = visibility;
    }

    /// <summary>
    /// Hides the marker but preloads the edit icon, so the edit handlers only need to make it
    /// visible.
    /// </summary>
    private void SetImageAfterRead(Image img)
    {
      img.Visibility = Visibility.Hidden;
      img.ToolTip = null;
      var imgSource = "value changed.ico";
      var bmpImage = new BitmapImage();
      bmpImage.BeginInit();
      bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
      bmpImage.UriSource = new Uri(imgSource, UriKind.Relative);
      bmpImage.EndInit();
      img.Source = bmpImage;
    }

	/// <summary>
	/// Shows a help icon with an out-of-range tooltip; since the image stays visible, Write sends
	/// this value again on the next save.
	/// </summary>
	private void SetImageOutOfLimit(Image img)
    {
      ToolTip toolTip1 = new ToolTip();
      toolTip1.Content = "The value was out of range.";
      img.ToolTip = toolTip1;
      var imgSource = "help.jpg";
      BitmapImage bmpImage = null;
      bmpImage = new BitmapImage();
      bmpImage.BeginInit();
      bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
      bmpImage.UriSource = new Uri(imgSource, UriKind.Relative);
      bmpImage.EndInit();
      img.Source = bmpImage;
      img.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Linear search that matches entries by the type name in their ToString text and by control
    /// name; returns null for controls that are not in the map. It assumes the map has been built.
    /// </summary>
    private Image GetEditMappedImage(TextBox tbObj)
    {
      Image imgObj = null;
      for (var index = 0; index < objParameterValueEditMap.Length; index++)
      {
        if (objParameterValueEditMap[index].ToString().Contains("System.Windows.Controls.TextBox") && (((TextBox)objParameterValueEditMap[index]).Name.Equals(tbObj.Name)))
        {
          imgObj = imgParameterEditMap[index];
          break;
        }
      }
      return imgObj;
    }

    /// <summary>
    /// The same search for combo boxes, whose ToString text starts with their type name.
    /// </summary>
    private Image GetEditMappedImage(ComboBox cmbObj)
    {
      Image imgObj = null;
      for (var index = 0; index < objParameterValueEditMap.Length; index++)
      {
        if (objParameterValueEditMap[index].ToString().Contains("System.Windows.Controls.ComboBox") && (((ComboBox)objParameterValueEditMap[index]).Name.Equals(cmbObj.Name)))
        {
          imgObj = imgParameterEditMap[index];
          break;
        }
      }
      return imgObj;
    }

    /// <summary>
    /// Shows Hz on both range labels only while primary-variable code 2, sensor frequency, is
    /// active.
    /// </summary>
    private void outputSensFreq_TextChanged(object sender, TextChangedEventArgs e)
    {
      if ((!(outputSensFreq.Text).Equals(string.Empty)) && (primary_variable_code.Text).Equals("2"))
      {
        lblParameterValue_upperRange_range_units_scaledOutput.Content = "Hz";
        lblParameterValue_lowerRange_range_units_scaledOutput.Content = "Hz";
      }
    }

    /// <summary>
    /// Uses the scaled-variable units on the range labels only while code 5 is active and both
    /// value and units are known.
    /// </summary>
    private void scaledVariableValue_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (!(scaledVariableValue.Text).Equals(string.Empty) && !(scaledVariableValue_eu.Text).Equals(string.Empty) && (primary_variable_code.Text).Equals("5"))
      {
        lblParameterValue_upperRange_range_units_scaledOutput.Content = "*" + scaledVariableValue_eu.Text;
        lblParameterValue_lowerRange_range_units_scaledOutput.Content = "*" + scaledVariableValue_eu.Text;
      }
    }

    /// <summary>
    /// The range inputs are editable only when the primary variable is "Scaled Variable"; for any
    /// other text they are disabled.
    /// </summary>
    private void primary_variable_assign_TextChanged(object sender, TextChangedEventArgs e)
    {
      if ((primary_variable_assign.Text).Equals("Scaled Variable"))
      {
        txtParameterValue_upperRange_value_scaledOutput.IsEnabled = true;
        txtParameterValue_lowerRange_value_scaledOutput.IsEnabled = true;
      }
      else
      {
        txtParameterValue_upperRange_value_scaledOutput.IsEnabled = false;
        txtParameterValue_lowerRange_value_scaledOutput.IsEnabled = false;
      }
    }

    /// <summary>
    /// To name the variable code to express the message readily.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void variable_code_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Codes other than 0, 2 and 5 give empty text, which also disables the range inputs.
      primary_variable_assign.Text = GetVariableName(primary_variable_code.Text);
      Read("scaled_units_string_short", scaledVariableValue_eu, DeviceAccess.AttributeType.VariableValue);
      Read_Scaled_Output();
      // Tears down the subscriptions of the previous list, then gives every slot a new
      // monitored-item list. New objects are assigned instead of clearing, so the lists already
      // passed to StartUnsubscribe stay as they were.
      if (_dynamicParamerVariablesList != null)
      {
        UnsubscribeDynamic(_dynamicParamerVariablesList, 0);
        for (var slot = 0; slot < _dynamicParamerVariablesList.Items.Count; slot++)
          _monitoredItemIds[slot] = new FdiList<DeviceAccess.MonitoredItemId>();
      }
      // A fresh list each time, so every code change rebuilds the four subscriptions from slot 0.
      _dynamicParamerVariablesList = new ListBox();
      Subscribe_DynamicVariables();                         // Dynamic parameters added after refresh or save.
    }

    /// <summary>
    /// Maps a primary-variable code to the text used in the combo list: 0, 2 and 5 give names, and
    /// anything else gives an empty string.
    /// </summary>
    string GetVariableName(string variable_code)
    {
      string variableName = string.Empty;
      switch (variable_code)
      {
        case "0":
          variableName = "Output State";
          break;
        case "2":
          variableName = "Sensor Frequency";
          break;
        case "5":
          variableName = "Scaled Variable";
          break;
      }
      return variableName;
    }

    /// <summary>
    /// Starts ten independent reads; their callbacks arrive later and in no fixed order. The cached
    /// overloads skip any node whose box already holds a value.
    /// </summary>
    void Read_Scaled_Output()
    {
      try
      {
        Read(mediaDensitySel, mediaDensitySel, DeviceAccess.AttributeType.Enumeration);
        Read(currOutOpMode, currOutOpMode, DeviceAccess.AttributeType.Enumeration);
        Read(primary_variable_assign, cmbParameterAssign_pv_scaledVariableValue, cmbParameterIndex_pv, DeviceAccess.AttributeType.Enumeration);
        Read(scaled_point_x_1, txtParameterValue_scaled_point_x_1_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(scaled_point_x_2, txtParameterValue_scaled_point_x_2_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(scaled_point_y_1, txtParameterValue_scaled_point_y_1_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(scaled_point_y_2, txtParameterValue_scaled_point_y_2_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(upperRange_value, txtParameterValue_upperRange_value_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(lowerRange_value, txtParameterValue_lowerRange_value_scaledOutput, DeviceAccess.AttributeType.VariableValue);
        Read(scaled_units_string_short, txtParameterValue_scaled_units_string_short_scaledOutput, DeviceAccess.AttributeType.VariableValue);
      }
      catch (Exception exception)
      {
        HandleException("Read_Scaled_Output", exception);
      }
    }

    /// <summary>
    /// Saving requires that all values have been read and that write protection is off. Outstanding
    /// reads are cancelled before the sequence starts, and setting "0" starts it through
    /// writeID_TextChanged.
    /// </summary>
    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
      if(!IsPageReadComplete())
      {
        _frame.FrameUi.ShowMessageBox("Reading Device configuration, please wait...", string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }
      if (IsWriteProtectEnabled())
        return;
      CancelAllRead();
      writeID.Text = "0";
    }

    /// <summary>
    /// False while any of the first eight status images still shows the invalid marker, meaning its
    /// read has not completed.
    /// </summary>
    bool IsPageReadComplete()
    {
      var _return = true;
      for (int iteratorpageread = 0; iteratorpageread <= 7; iteratorpageread++)
      {
        if((imgParameterEditMap[iteratorpageread].Source).ToString().Contains("invalid value.ico"))
        {
          _return = false;
          break;
        }
      }
      return _return;
    }

    /// <summary>
    /// Cancels outstanding reads first and then re-reads the page; the cached overloads only go to
    /// the device for boxes that are empty.
    /// </summary>
    private void btnRefresh_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        CancelAllRead();
        Read_Scaled_Output();
      }
      catch (Exception ex)
      {
        HandleException("btnRefresh_Click", ex);
      }
    }

    /// <summary>
    /// Cancels the read handles recorded in _readId, then resets the index so the next reads use
    /// slots from 0 again.
    /// </summary>
    void CancelAllRead()
    {
      var _helper = new ReadHelper(Dispatcher, _deviceAccess);
      for(var read_iterator = 0; read_iterator < last_read_index; read_iterator++)
      {
        _helper.CancelRead(_readId[read_iterator]);
      }
      last_read_index = -1;
    }

    /// <summary>
    /// Empty text is the end signal that writeID_TextChanged handles.
    /// </summary>
    void CancelAllWrite()
    {
      writeID.Text = string.Empty;
    }

    /// <summary>
    /// False while any of the first eight markers is visible, meaning an unsaved edit or a rejected
    /// value.
    /// </summary>
    bool IsPageSaveComplete()
	{
      var _return = true;
      for (int iteratorpagesave = 0; iteratorpagesave <= 7; iteratorpagesave++)
      {
        if(imgParameterEditMap[iteratorpagesave].Visibility == Visibility.Visible)
        {
          _return = false;
          break;
        }
      }
      return _return;
	}

    /// <summary>
    /// Joins every Good result into one string, each ending in a newline, and callers Trim it.
    /// Array elements are each followed by '¤', floats keep two decimals (3.14159 gives "3.14"),
    /// and results with any other status are skipped, so a failed item yields an empty string.
    /// </summary>
    string ReadResults(IEnumerable<DeviceAccess.ReadResult> readResultList)
    {
      StringBuilder strBuilder = new StringBuilder(); // A StringBuilder is used so that results from multiple read are available to be picked from the return string value, instead of returning individual string from a single read in each function.!
      if (readResultList != null)
      {
        foreach (var readResult in readResultList)
        {
          if (readResult.StatusCode == Fdi.DeviceAccess.StatusCode.Good)
          {
            switch (readResult.Value.DataType)
            {
              case DataType.Array:                                                                                // For reading a discrete variable array
                foreach (var data in (FdiList<DataValue>)readResult.Value.Value)
                {
                  strBuilder.AppendLine(string.Format(@"{0}¤", data.Value));
                }
                break;
              case DataType.EUInfo:																				// For reading EU value
                strBuilder.AppendLine(string.Format(@"{0}", ((EUInfo)readResult.Value.Value).DisplayName.Text));
                break;
              case DataType.Float:
                strBuilder.AppendLine(string.Format(@"{0:F2}", readResult.Value.Value));
                break;
              case DataType.Date:
                strBuilder.AppendLine(string.Format(@"{0:MM/dd/yyyy hh:mm:ss tt}", readResult.Value.Value));
                break;
              default:
                strBuilder.AppendLine(string.Format(@"{0}", readResult.Value.Value));
                break;
            }
          }
        }
      }
      return strBuilder.ToString();
    }

    /// <summary>
    /// For each slot from lstIndex to lstIndex plus the item count minus one that holds an id, it
    /// first removes the monitored items and then deletes the subscription. The status label is
    /// cleared first so a fresh error can show.
    /// </summary>
    private void UnsubscribeDynamic(ListBox lstBox, int lstIndex)
    {
      try
      {
        stsException.Content = string.Empty;
        for (int subscriptionIter = lstIndex; subscriptionIter < (lstIndex + lstBox.Items.Count); subscriptionIter++)
        {
          var subscriptionSlot = subscriptionIter;
          var subscriptionId = _subscriptionId[subscriptionSlot];
          if (subscriptionId != null)
          {
            SubscriptionHelper _subscriptionHelper = new SubscriptionHelper(Dispatcher, _deviceAccess);
            _subscriptionHelper.StartUnsubscribe(subscriptionId, _monitoredItemIds[subscriptionSlot], delegate(UnsubscribeResponse response)
            {
              if (subscriptionId != null)
              {
                _subscriptionHelper.StartDeleteSubscription(subscriptionId, delegate(DeleteSubscriptionResponse subscriptionResponse)
                {
                  if (IsExceptionOccured(subscriptionResponse))
                  {
                    HandleException("UnsubscribeDynamic", subscriptionResponse, true);
                  }
                  // Clears the slot only if it still holds the deleted id, so an id stored
                  // meanwhile by a new Subscribe is kept.
                  if (Equals(_subscriptionId[subscriptionSlot], subscriptionId))
                    _subscriptionId[subscriptionSlot] = null;
                  PendingCallCompleted();
                });
              }
              // Counts the delete call before finishing the unsubscribe call, so the counter never
              // touches zero in between and Close is not posted early.
              PendingCallStarted();
              PendingCallCompleted();
            });
            PendingCallStarted();
          }
        }
      }
      catch (Exception ex)
      {
        HandleException("UnsubscribeDynamic", ex);
      }
    }

    /// <summary>
    /// A three-stage chain: create a subscription with 5000 as its first argument, store its id in
    /// the slot, add one monitored item for the node, then record the returned item ids. Each stage
    /// counts its own pending call.
    /// </summary>
    private void Subscribe(object listBoxItem, DeviceAccess.AttributeType attrType, int listBoxIndex)
    {
      try
      {
        string nodePathToSubscribe = ((ParameterListEntry)listBoxItem).Path;
        SubscriptionHelper subscriptionHelper = new SubscriptionHelper(Dispatcher, _deviceAccess);
        subscriptionHelper.StartCreateSubscription(5000, DataChangeCallbackDynamic,
          delegate(CreateSubscriptionResponse createSubscriptionResponse)
          {
            if (IsExceptionOccured(createSubscriptionResponse))
            {
              HandleException("Subscribe", createSubscriptionResponse);
            }
            else
            {
              _subscriptionId[listBoxIndex] = createSubscriptionResponse.SubscriptionId;
              // An example for adding any node from the device to monitor
              var monitoredItemSpecifier = CreateMonitoredItemSpecifier(nodePathToSubscribe, attrType);
              FdiList<DeviceAccess.MonitoredItemSpecifier> monitoredItemsToAdd = new FdiList<DeviceAccess.MonitoredItemSpecifier> { monitoredItemSpecifier };
              subscriptionHelper.StartSubscribe(_subscriptionId[listBoxIndex], monitoredItemsToAdd,
                delegate(SubscribeResponse subscribeResponse)
                {
                  if (IsExceptionOccured(subscribeResponse))
                  {
                    HandleException("Subscribe", subscribeResponse);
                  }
                  else
                  {
                    // Cleared first so the slot lists only the items of this subscription.
                    _monitoredItemIds[listBoxIndex].Clear();
                    foreach (DeviceAccess.SubscribeResult subscribeResult in subscribeResponse.SubscribeResults)
                    {
                      _monitoredItemIds[listBoxIndex].Add(subscribeResult.MonitoredItemId);
                    }
                  }
                  PendingCallCompleted();
                });
              // The subscribe call is counted before the create call is finished, so the counter
              // does not reach zero between them.
              PendingCallStarted();
            }

            PendingCallCompleted();
          });
        PendingCallStarted();
      }
      catch (Exception ex)
      {
        HandleException("Subscribe", ex);
      }
	}

	  /// <summary>
  /// DataChangeCallback for the monitored data.
  /// </summary>
  /// <param name="subscriptionId">Unique id of the subscription.</param>
  /// <param name="values">List of changed data.</param>
    private void DataChangeCallbackDynamic(DeviceAccess.SubscriptionId subscriptionId, FdiList<DeviceAccess.ChangeNotificationData> values)
    {
      // Moves the update onto the dispatcher because controls are touched. Five Good status codes
      // are accepted, and the subscription id picks the target: slot 0 shows one decimal (12.345
      // gives "12.3"), slot 2 no decimals with "%", and slot 3 two decimals with "Hz".
      Dispatcher.BeginInvoke((Action)(() =>
      {
        try
        {
          foreach (DeviceAccess.ChangeNotificationData value in values)
          {
            if ((value.StatusCode.Equals(Fdi.DeviceAccess.StatusCode.Good)) || (value.StatusCode.Equals(Fdi.DeviceAccess.StatusCode.GoodLocalOverride)) || (value.StatusCode.Equals(Fdi.DeviceAccess.StatusCode.GoodEdited)) || (value.StatusCode.Equals(Fdi.DeviceAccess.StatusCode.GoodPostActionFailed)) || (value.StatusCode.Equals(Fdi.DeviceAccess.StatusCode.GoodDependentValueChanged)))
            {
              if ((subscriptionId).Equals(_subscriptionId[0]))
              {
                scaledVariableValue.Text = String.Format("{0:F1}", value.Value.Value);
                lblParameterValue_scaledVariableValue_scaledOutput.Content = scaledVariableValue.Text + " *" +  scaledVariableValue_eu.Text;
              }
              if ((subscriptionId).Equals(_subscriptionId[1]))
              {
                // Writing this box raises its TextChanged handler, which swaps the tank picture.
                sensorState_dv.Text = String.Format("{0:F2}", value.Value.Value);
              }
              if ((subscriptionId).Equals(_subscriptionId[2]))
              {
                lblParameterValue_percentRange_scaledOutput.Content = String.Format("{0:F0}", value.Value.Value) + " %";
              }
              if ((subscriptionId).Equals(_subscriptionId[3]))
              {
                outputSensFreq.Text = String.Format("{0:F2}", value.Value.Value)+ " Hz";
                lblParameterValue_outputSensFreq_scaledVariableValue.Content = outputSensFreq.Text;
              }
            }
          }
        }
        catch (Exception ex)
        {
          HandleException("DataChangeCallbackDynamic", ex);
        }
      }));
    }

    /// <summary>
    /// To increase the read call count.
    /// Beginning of an async call.
    /// Each helper function will have this method called in all possible instances of async call invocation prior to calling of the same.
    /// </summary>
    private void PendingCallStarted()
    {
      // Called right after each Start call, so every request is counted until its callback
      // finishes.
      _pendingCalls++;
    }

    /// <summary>
    /// To decrease the read call count.
    /// End of an async call.
    /// Each helper function will have this method called in all possible instances of end of async call invocation.
    /// </summary>
    private void PendingCallCompleted()
    {
      // When the last call ends and a close was requested, Close is posted again to finish it.
      _pendingCalls--;
      if (_pendingCalls == 0)
      {
        if (_closeAsyncResult != null)
        {
          Dispatcher.BeginInvoke(new Action(Close));
        }
      }
    }

    /// <summary>
    /// Builds a monitored item for one node with the shared online flag, the fixed client handle
    /// and 0 as last argument.
    /// </summary>
    private static DeviceAccess.MonitoredItemSpecifier CreateMonitoredItemSpecifier(
          string nodePathToSubscribe,
          DeviceAccess.AttributeType attrType)
    {
      var nodeSpecifierToSubscribe = new DeviceAccess.NodeSpecifier(nodePathToSubscribe, isDevOnline);

      var itemToSubscribe = new DeviceAccess.MonitoredItemSpecifier(nodeSpecifierToSubscribe, attrType, ClientHandle, 0);
      return itemToSubscribe;
    }
    #region Exception Handling
    ///<summary>
    /// To Handle exception will the exception is always available.
    ///</summary>
    private void HandleException(string moduleName, Exception exception, bool appendExceptionText = false)
    {
      // Shows the module name and exception message in the status label; a null exception leaves
      // the label unchanged.
      if (exception != null)
      {
        if (appendExceptionText)
        {
          stsException.Content = (moduleName + " : " + exception.Message);
        }
        else
        {
          stsException.Content = (moduleName + " : " + exception.Message);
        }
      }
    }

    ///<summary>
    /// To Handle exception with response will the exception might not be available always and also in some cases the exception will comes as null.
    ///</summary>
    private void HandleException(string moduleName, Response response, bool appendExceptionText = false)
    {
      // A response with no exception passes null on and so changes nothing.
      HandleException(moduleName, response.Exception, appendExceptionText);
    }

    ///<summary>
    /// To check the exception of the response is of null or has exception.
    ///</summary>
    private bool IsExceptionOccured(Response response)
    {      
      // A response counts as failed only when it carries an exception.
      return !(response.Exception == null);
    }
    #endregion
    #region Data Conversion
    /// <summary>
    /// Maps a type name to the matching DataValue; Float is parsed as a double and then narrowed.
    /// Any parse failure, or an unknown name that throws in the default case, is caught and returns
    /// null: "3.5" as Float gives 3.5f, while "abc" gives null, which Write shows as out of range.
    /// </summary>
    private DataValue ConvertToFdiDataValue(string stringValue, string writeType)
    {
      DataValue _return = null;
      try
      {
        switch (writeType)
        {
          case "Boolean":
            var dataBoolean = Convert.ToBoolean(stringValue);
            _return = new DataTypes.BooleanValue(dataBoolean);
            break;
          case "String":
            var dataString = stringValue;
            _return = new DataTypes.StringValue(dataString);
            break;
          case "Int8":
            var dataInt8 = Convert.ToSByte(stringValue);
            _return = new DataTypes.IntValue(dataInt8);
            break;
          case "Int16":
            var dataInt16 = Convert.ToInt16(stringValue);
            _return = new DataTypes.IntValue(dataInt16);
            break;
          case "Int32":
            var dataInt32 = Convert.ToInt32(stringValue);
            _return = new DataTypes.IntValue(dataInt32);
            break;
          case "Int64":
            var dataInt64 = Convert.ToInt64(stringValue);
            _return = new DataTypes.LongValue(dataInt64);
            break;
          case "UInt8":
            var dataUInt8 = Convert.ToByte(stringValue);
            _return = new DataTypes.ByteValue(dataUInt8);
            break;
          case "UInt16":
            var dataUInt16 = Convert.ToUInt16(stringValue);
            _return = new DataTypes.UIntValue(dataUInt16);
            break;
          case "UInt32":
            var dataUInt32 = Convert.ToUInt32(stringValue);
            _return = new DataTypes.UIntValue(dataUInt32);
            break;
          case "UInt64":
            var dataUInt64 = Convert.ToUInt64(stringValue);
            _return = new DataTypes.ULongValue(dataUInt64);
            break;
          case "Float":
            var dataFloat = Convert.ToDouble(stringValue);
            _return = new DataTypes.FloatValue((float)dataFloat);
            break;
          case "Double":
            var dataDouble = Convert.ToDouble(stringValue);
            _return = new DataTypes.DoubleValue(dataDouble);
            break;
          case "DateTime":
            var dataDateTime = Convert.ToDateTime(stringValue);
            _return = new DataTypes.DateTimeValue(dataDateTime);
            break;
          default:
            throw new InvalidCastException(string.Format("Can't convert '{0}' to data type '{1}'.", stringValue, writeType));
        }
      }
      catch
      { }
      return _return;
    }
    #endregion
  }
}
