/*
 * A WPF user-control fragment that reads and writes device parameters and runs a partial
 * proof-test sequence. Each parameter has a hidden node text box named after its "/ParameterSet/"
 * address that caches the device value; the Read overloads fetch from the device only while that
 * cache is empty, then copy it into a display label or text box. Writes are chained through the
 * writeID text box: each write step ends by incrementing writeID, and its TextChanged handler
 * picks the next step from the new value. The proof test is a step machine driven by execStepNo
 * and the method-execution OK button, sending HART commands through Send and ending with
 * GenerateProofTestReport. Every asynchronous request is bracketed by PendingCallStarted and
 * PendingCallCompleted.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.DeviceAccess;
using Fdi.DataTypes;

namespace Fdi.LevelDetector2140HUip
{
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
        #region General Methods

        /// <summary>
        /// Shows a parameter in a label as prefix, value and postfix. The value comes from the
        /// device only when the node text box is still empty; otherwise the cached node text is
        /// reused with no device access.
        /// </summary>
        private void Read(TextBox tbNodeObj, Label lblObj, AttributeType attrType, string preFix, string postFix)
        {
            try
            {
                // The node text box's Name is the parameter's path segment, so renaming that
                // control changes which device variable is read.
                string nodeAddress = "/ParameterSet/" + tbNodeObj.Name;
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                Image imgObj = null;
                // The edit-map image is looked up only when a map exists, so imgObj stays null and
                // no status image is touched otherwise.
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(lblObj);
                }

                // An empty node text box means the value has not been fetched yet (or was cleared
                // after a write), which forces a fresh device read.
                if (tbNodeObj.Text.Equals(string.Empty))
                {
                    // The returned read id is stored at the pre-incremented last_read_index, so
                    // each started read takes the next slot of _readId.
                    _readId[++last_read_index] = readHelper.StartRead(nodeAddress, attrType, delegate(ReadResponse readResponse)
                    {
                        if (!IsExceptionOccured(readResponse))
                        {
                            tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();
                            // With preFix empty, value "30" and postFix "sec" this builds " 30 sec
                            // ", and Trim gives "30 sec"; empty prefix or postfix leaves no stray
                            // spaces.
                            lblObj.Content = (preFix + " " + tbNodeObj.Text + " " + postFix).Trim();
                            if (imgObj != null)
                            {
                                SetImageAfterRead(imgObj);
                            }
                        }
                        // Runs on success and failure alike, so every started read is balanced by
                        // one completion.
                        PendingCallCompleted();
                    }
                    );
                    PendingCallStarted();
                }
                else
                {
                    // Cached path: the label is refreshed from the node text without any device
                    // call and without touching the pending-call count.
                    lblObj.Content = (preFix + " " + tbNodeObj.Text + " " + postFix).Trim();
                    // On the cached path the image is updated only when already visible, while the
                    // device path updates any mapped image.
                    if (imgObj != null && imgObj.Visibility.Equals(Visibility.Visible))
                    {
                        SetImageAfterRead(imgObj);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same caching rule as the label overload, but the value is copied into a text box so the
        /// user can edit it.
        /// </summary>
        private void Read(TextBox tbNodeObj, TextBox tbObj, AttributeType attrType)
        {
            try
            {
                string nodeAddress = "/ParameterSet/" + tbNodeObj.Name;
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                Image imgObj = null;
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(tbObj);
                }

                if (tbNodeObj.Text.Equals(string.Empty))
                {
                    _readId[++last_read_index] = readHelper.StartRead(nodeAddress, attrType, delegate(ReadResponse readResponse)
                    {
                        if (!IsExceptionOccured(readResponse))
                        {
                            tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();
                            // When both arguments are the same control (as with sensorState_dv),
                            // the read already filled it, so the copy is skipped.
                            if (!tbObj.Name.Equals(tbNodeObj.Name))
                            {
                                tbObj.Text = tbNodeObj.Text;
                            }
                            if (imgObj != null)
                            {
                                SetImageAfterRead(imgObj);
                            }
                        }
                        PendingCallCompleted();
                    }
                    );
                    PendingCallStarted();
                }
                else
                {
                    if (!tbObj.Name.Equals(tbNodeObj.Name))
                    {
                        tbObj.Text = tbNodeObj.Text;
                    }
                    if (imgObj != null && imgObj.Visibility.Equals(Visibility.Visible))
                    {
                        SetImageAfterRead(imgObj);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Like the text-box overload but appends a space and postFix to the displayed value; the
        /// result is not trimmed, so an empty postFix leaves a trailing space.
        /// </summary>
        private void Read(TextBox tbNodeObj, TextBox tbObj, AttributeType attrType, string postFix)
        {
            try
            {
                string nodeAddress = "/ParameterSet/" + tbNodeObj.Name;
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                Image imgObj = null;
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(tbObj);
                }

                if (tbNodeObj.Text.Equals(string.Empty))
                {
                    _readId[++last_read_index] = readHelper.StartRead(nodeAddress, attrType, delegate(ReadResponse readResponse)
                    {
                        if (!IsExceptionOccured(readResponse))
                        {
                            tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();
                            if (!tbObj.Name.Equals(tbNodeObj.Name))
                            {
                                // For a node value "30" and postFix "sec" the text box shows "30
                                // sec".
                                tbObj.Text = tbNodeObj.Text + " " + postFix;
                            }
                            if (imgObj != null)
                            {
                                SetImageAfterRead(imgObj);
                            }
                        }
                        PendingCallCompleted();
                    }
                    );
                    PendingCallStarted();
                }
                else
                {
                    if (!tbObj.Name.Equals(tbNodeObj.Name))
                    {
                        tbObj.Text = tbNodeObj.Text + " " + postFix;
                    }
                    if (imgObj != null && imgObj.Visibility.Equals(Visibility.Visible))
                    {
                        SetImageAfterRead(imgObj);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the text of tbObj to the device variable named by tbNodeObj, converting it with
        /// writeDataType. Every path ends by advancing writeID, either directly or through
        /// ReadAfterWrite, so the write sequence in writeID_TextChanged moves on.
        /// </summary>
        private void Write(TextBox tbNodeObj, TextBox tbObj, string writeDataType)
        {
            try
            {
                #region obj1 to Node1 Write

                string nodeAddress = "/ParameterSet/" + tbNodeObj.Name;
                Image imgObj = null;
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(tbObj);
                }

                // Only a field whose mapped image is visible is written; an unmapped or hidden
                // image skips this field and just advances the sequence.
                if (imgObj != null && imgObj.Visibility.Equals(Visibility.Visible))
                {
                    if (!tbObj.Text.Equals(string.Empty))
                    {
                        NodeSpecifier nodeId = new NodeSpecifier(nodeAddress, isDevOnline);
                        // A null result means the text could not be converted to the requested
                        // type, which is shown as out of limit with no write sent.
                        DataValue dataVal = ConvertToFdiDataValue(tbObj.Text, writeDataType);
                        if (dataVal != null)
                        {
                            WriteSpecifier writeSpec = new WriteSpecifier(nodeId, dataVal);
                            WriteHelper writeHelper = new WriteHelper(this.Dispatcher, _deviceAccess);
                            writeHelper.StartWrite(new FdiList<WriteSpecifier> { writeSpec }, delegate(WriteResponse writeResponse)
                            {
                                if (IsExceptionOccured(writeResponse))
                                {
                                    HandleException("Write", writeResponse, false);
                                    // On a write error the exception is reported and the sequence
                                    // still advances to the next step.
                                    writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                                }
                                else
                                {
                                    // Clearing the cached node value first means any later Read
                                    // overload fetches from the device instead of showing the
                                    // value from before the write.
                                    tbNodeObj.Text = string.Empty;
                                    ReadAfterWrite(tbNodeObj, tbObj, AttributeType.READ_ONLY);
                                }
                                PendingCallCompleted();
                            }
                            );
                            PendingCallStarted();
                        }
                        else
                        {
                            if (imgObj != null)
                            {
                                SetImageOutOfLimit(imgObj);
                            }
                            // Conversion failed: mark the field and move to the next write step.
                            writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                        }
                    }
                    else
                    {
                        // An empty entry is not written; the sequence moves on.
                        writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                    }
                }
                else
                {
                    // Field not marked for writing: move on without a device call.
                    writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                }
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the variable back after a write and compares it with what the user entered,
        /// setting the after-read image on a match or the out-of-limit image otherwise. It also
        /// advances writeID, which moves the write sequence to its next step.
        /// </summary>
        private void ReadAfterWrite(TextBox tbNodeObj, TextBox tbObj, AttributeType attrType)
        {
            try
            {
                double numCheck = 0.0;
                string nodeAddress = "/ParameterSet/" + tbNodeObj.Name;
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                Image imgObj = null;
                if (objParameterValueEditMap != null)
                {
                    imgObj = GetEditMappedImage(tbObj);
                }

                // This read ignores the cached node text and always goes to the device.
                _readId[++last_read_index] = readHelper.StartRead(nodeAddress, attrType, delegate(ReadResponse readResponse)
                {
                    if (!IsExceptionOccured(readResponse))
                    {
                        tbNodeObj.Text = ReadResults(readResponse.ReadResults).Trim();

                        // If the device value parses as a number, both sides are compared as
                        // doubles, so an entry of "30.0" and a device value of "30" count as equal
                        // and the box is normalised to "30".
                        if (Double.TryParse(tbNodeObj.Text, out numCheck))
                        {
                            if (Convert.ToDouble(tbObj.Text.Trim()).Equals(Convert.ToDouble(tbNodeObj.Text)))
                            {
                                tbObj.Text = tbNodeObj.Text;
                                if (imgObj != null)
                                {
                                    SetImageAfterRead(imgObj);
                                }
                            }
                            else
                            {
                                if (imgObj != null)
                                {
                                    SetImageOutOfLimit(imgObj);
                                }
                            }
                        }
                        else
                        {
                            // A non-numeric device value is compared as trimmed text, so any
                            // difference in case or spacing inside the text counts as a mismatch.
                            if (tbObj.Text.Trim().Equals(tbNodeObj.Text))
                            {
                                tbObj.Text = tbNodeObj.Text;
                                if (imgObj != null)
                                {
                                    SetImageAfterRead(imgObj);
                                }
                            }
                            else
                            {
                                if (imgObj != null)
                                {
                                    SetImageOutOfLimit(imgObj);
                                }
                            }
                        }
                        // Runs only when the read succeeded, after the comparison, and triggers
                        // the next write step.
                        writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                    }
                    PendingCallCompleted();
                }
                );
                PendingCallStarted();
            }
            catch
            {
            }
        }

        /// <summary>
        /// When primary_variable_code is "5", the range units box mirrors the long scaled-units
        /// string on every edit; for other codes rangeUnits is left alone.
        /// </summary>
        private void scaled_units_string_long_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (primary_variable_code.Text.Equals("5"))
            {
                rangeUnits.Text = scaled_units_string_long.Text;
            }
        }

        /// <summary>
        /// Runs the write sequence: a non-empty writeID holds the index of the next step, and
        /// setting it to empty ends the sequence and closes the progress prompt.
        /// </summary>
        private void writeID_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!writeID.Text.Equals(string.Empty))
            {
                ShowActionPrompt("Sending data to device...");

               // Steps run only while the proof-test canvas is visible.
               if (canvasProofTest.Visibility.Equals(Visibility.Visible))
               {
                    switch (Convert.ToInt16(writeID.Text))
                    {
                        // Step 0 writes the proof-test duration; its completion increments writeID
                        // to 1.
                        case 0:
                            #region Write deviceTestDuration
                            if (txtParameterValue_deviceTestDuration_proofTest.Text.Equals(string.Empty))
                            {
                                SetImageOutOfLimit(imgParameterName_deviceTestDuration_proofTest);
                                // No duration entered: mark the field and jump to step 1, which
                                // ends the sequence.
                                writeID.Text = (Convert.ToInt16(writeID.Text) + 1).ToString();
                            }
                            else
                            {
                                // Accepted test duration is 10 to 600 inclusive. Anything outside
                                // that range stops the sequence with no write. A value that does
                                // not parse as Int16, such as "70000", is treated as out of range.
                                short testDuration;
                                if (Int16.TryParse(txtParameterValue_deviceTestDuration_proofTest.Text, out testDuration) && (testDuration >= 10) && (testDuration <= 600))
                                {
                                    Write(deviceTestDuration, txtParameterValue_deviceTestDuration_proofTest, "Int16");
                                }
                                else
                                {
                                    SetImageOutOfLimit(imgParameterName_deviceTestDuration_proofTest);
                                    // Clearing writeID stops the sequence at once and, through
                                    // this same handler, closes the prompt.
                                    writeID.Text = string.Empty;
                                }
                            }
                            #endregion
                            break;
                        // Step 1 is the end of the sequence: clearing writeID re-enters this
                        // handler on the empty branch.
                        case 1:
                            writeID.Text = string.Empty;
                            break;
                    }

            }

             }
            else
            {
                // Empty writeID: the sequence is finished, so Save and Refresh are enabled again.
                CloseActionPromptWindow();
            }
        }

        /// <summary>
        /// Returns true, after warning the user, only when write_protect shows exactly "Enabled";
        /// any other text, including empty, counts as not protected.
        /// </summary>
        private bool IsWriteProtectEnabled()
        {
            bool isWriteProtect = false;

            if (write_protect.Text.Equals("Enabled"))
            {
                _frame.FrameUi.ShowMessageBox(
                "The security switch is enabled. This prevents any configuration changes from being made to the device. To disable security, move the switch located on the device to the disabled position.",
                string.Empty,
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

                isWriteProtect = true;
            }
            return isWriteProtect;
        }

        /// <summary>
        /// Sends HART command cmdNum with the given data through the transfer helper. On success
        /// the response code, device status and data bytes are stored in fields and the command
        /// number is put into execCommandNumber; on failure a message box shows the exception and
        /// the command.
        /// </summary>
        private void Send(int cmdNum, string dataFrame)
        {
            // Clearing first ensures that writing back the same command number as the last
            // transfer still changes the text.
            execCommandNumber.Text = string.Empty;

            TransferHelper optionalParamTransferHelper = new TransferHelper(this.Dispatcher, _deviceAccess);
            optionalParamTransferHelper.StartTransfer(cmdNum, dataFrame, delegate(TransferResponse transferResponse)
            {
                if (!IsExceptionOccured(transferResponse))
                {
                    this.execCommandResponseCode = transferResponse.ResponseCode;
                    this.execCommandDeviceStatus = transferResponse.DeviceStatus;
                    this.execCommandDataBytes = transferResponse.DataBytes;
                    // Assigned after the three fields, so anything reacting to this text change
                    // finds the response data already stored.
                    this.execCommandNumber.Text = transferResponse.CommandNumber;
                }
                else
                {
                    this._frame.FrameUi.ShowMessageBox(
                        "Transfer Exception:" + "\n\n" +
                         transferResponse.Exception.Message +
                        "(cmdNum:" + cmdNum + ">" + dataFrame);
                }
                PendingCallCompleted();
            }
            );
            PendingCallStarted();
        }

        /// <summary>
        /// Shows a busy prompt and disables Save and Refresh so no other action starts while data
        /// is sent.
        /// </summary>
        private void ShowActionPrompt(string actionPrompt)
        {
            btnSave.IsEnabled = false;
            btnRefresh.IsEnabled = false;
            lblActionPrompt.Content = actionPrompt;
            canvasActionPrompt.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Undoes ShowActionPrompt: hides the prompt, re-enables Save and Refresh and clears the
        /// text.
        /// </summary>
        private void CloseActionPromptWindow()
        {
            canvasActionPrompt.Visibility = System.Windows.Visibility.Hidden;
            btnSave.IsEnabled = true;
            btnRefresh.IsEnabled = true;
            lblActionPrompt.Content = string.Empty;
        }

        #region Execute Method funtions

        /// <summary>
        /// Prepares for a method run: clears the last command number, locks Save and Refresh,
        /// records which button started it and resets the step counter to 1.
        /// </summary>
        private void InitializeControlsForMethodExecution(object sender)
        {
            execCommandNumber.Text = string.Empty;

            btnSave.IsEnabled = false;
            btnRefresh.IsEnabled = false;
            // The button's Name becomes the key that btnMethodExecutionOk_Click switches on, so it
            // must match a case label there.
            executingMethodSender = ((Button)sender).Name.ToString();
            executingMethod = ((Button)sender).Content.ToString();
            lblHeaderExecutingMethod.Content = executingMethod;
            execStepNo = 1;

        }

        /// <summary>
        /// Reinterprets a hex string as the bits of a 32-bit IEEE 754 float, so "3F800000" gives
        /// 1.0. GetBytes and ToSingle use the same byte order, so the bit pattern is kept as is;
        /// input that is not valid hex or exceeds 32 bits throws.
        /// </summary>
        private float FloatForByteArray(string hexInput)
        {

            float floatOutput = 0;
            uint bits = UInt32.Parse(hexInput, System.Globalization.NumberStyles.AllowHexSpecifier);
            byte[] bytes = BitConverter.GetBytes(bits);
            floatOutput = BitConverter.ToSingle(bytes, 0);
            return floatOutput;
        }

        /// <summary>
        /// Shows a prompt with an OK button labelled okStr and, unless cancelStr is empty, a Cancel
        /// button labelled cancelStr. All input boxes are hidden, so the user can only answer.
        /// </summary>
        private void ACKNOWLEDGE(string promptMessage, string okStr, string cancelStr)
        {
            btnMethodExecutionOk.Content = okStr;
            btnMethodExecutionOk.Visibility = System.Windows.Visibility.Visible;
            // An empty cancelStr hides Cancel, turning the prompt into a plain acknowledgement.
            if (cancelStr.Equals(string.Empty))
            {
                btnMethodExecutionCancel.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                btnMethodExecutionCancel.Content = cancelStr;
                btnMethodExecutionCancel.Visibility = System.Windows.Visibility.Visible;
            }

            lblPromptMessage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            lblPromptMessage.Height = 220;
            txtPromptMessage.Text = promptMessage;

            txtInputUIntExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            txtInputFloatExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            txtInputStringExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            cmbInputExecutingMethod.Visibility = System.Windows.Visibility.Hidden;

            canvasMethodExecution.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows a status message with both buttons hidden, so the user cannot advance or cancel
        /// while a transfer runs.
        /// </summary>
        private void PUT_MESSAGE(string promptMessage)
        {
            btnMethodExecutionOk.Visibility = System.Windows.Visibility.Hidden;
            btnMethodExecutionCancel.Visibility = System.Windows.Visibility.Hidden;

            lblPromptMessage.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            lblPromptMessage.Height = 220;
            txtPromptMessage.Text = promptMessage;


            txtInputUIntExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            txtInputFloatExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            txtInputStringExecutingMethod.Visibility = System.Windows.Visibility.Hidden;
            cmbInputExecutingMethod.Visibility = System.Windows.Visibility.Hidden;

            canvasMethodExecution.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion
        #endregion

        #region Page Specific Methods

        /// <summary>
        /// Makes the proof-test image for statusCode visible. It only shows an image and hides
        /// none, so the caller must hide the whole set first; codes with no case leave every image
        /// hidden.
        /// </summary>
        private void DecodeProofTestStatus(int statusCode)

        {
            int deviceStatus = statusCode;

            // Primary variable code "0" uses the output-state image set, which has cases only for
            // 1, 2, 9 and 10.
            if (primary_variable_code.Text.Equals("0"))
            {
                switch (deviceStatus)
                {
                    case 1:
                        imgProofTestOutputStateOFF.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 2:
                        imgProofTestOutputStateON.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 9:
                        imgProofTestOutputStateLowAlarm.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 10:
                        imgProofTestOutputStateHighAlarm.Visibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Every other code uses the non-output set, which also covers 4, 5 and 6.
                switch (deviceStatus)
                {
                    case 1:
                        imgProofTestNonOutputStateOFF.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 2:
                        imgProofTestNonOutputStateON.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 4:
                        imgProofTestNonOutputStateLowSaturation.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 5:
                        imgProofTestNonOutputStateRamping.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 6:
                        imgProofTestNonOutputStateHighSaturation.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 9:
                        imgProofTestNonOutputStateLowAlarm.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case 10:
                        imgProofTestNonOutputStateHighAlarm.Visibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Empties every text box in txtPRT_Parameter before a new proof test, so no value from an
        /// earlier report remains.
        /// </summary>
        private void InitializeProofTestReport()
        {
            #region Clear Text from all TextBoxes
            foreach (TextBox txtObj in this.txtPRT_Parameter)
            {
                txtObj.Text = string.Empty;
            }
            #endregion

        }

        /// <summary>
        /// Builds the proof-test report page: takes a timestamp, locks the page into report mode,
        /// cancels outstanding reads and then reads the identification and configuration values
        /// into the report labels.
        /// </summary>
        private void GenerateProofTestReport()
        {
            reportTimeStamp.Text = DateTime.Now.ToString();

            // Save and Refresh are hidden here, after CloseMethodWindow has re-enabled them.
            canvasProofTest.IsEnabled = true;
            canvasProofTestConfig.Visibility = System.Windows.Visibility.Hidden;
            btnSave.Visibility = System.Windows.Visibility.Hidden;
            btnRefresh.Visibility = System.Windows.Visibility.Hidden;

            // Outstanding reads are cancelled before new ones start, so stale responses do not
            // fill the report.
            CancelAllRead();

            // Universal revision 7 shows the long tag, any other revision the short tag; a
            // non-numeric revision throws here.
            if (Convert.ToInt16(universal_revision.Text).Equals((short)7))
            {
                Read(longTag, lblParameterValue_DeviceTag_PTR, AttributeType.READ_ONLY);
            }
            else
            {
                Read(tag, lblParameterValue_DeviceTag_PTR, AttributeType.READ_ONLY);
            }

            Read(model_number_1, lblParameterValue_modelTypeAndTemp_PTR, AttributeType.READ_ONLY);
            Read(final_assembly_number, lblParameterValue_final_assembly_number_PTR, AttributeType.READ_ONLY);
            Read(hardware_revision, lblParameterValue_hardware_revision_PTR, AttributeType.READ_ONLY);
            Read(transmitter_revision, lblParameterValue_transmitter_revision_PTR, AttributeType.READ_ONLY);
            Read(universal_revision, lblParameterValue_universal_revision_PTR, AttributeType.READ_ONLY);
            lblParameterValue_uip_revision_PTR.Content = "1.0.5";

            // The timestamp is reparsed in the current culture that produced it and shown with a
            // 12-hour clock and AM/PM.
            lblParameterValue_dateTime_PTR.Content = DateTime.Parse(reportTimeStamp.Text).ToString("MM/dd/yyyy hh:mm:ss tt");
            Read(currOutOpMode, lblParameterValue_currOutOpMode_PTR, AttributeType.READ_AND_WRITE_NOT_IN_OPERATE);
            Read(deviceTestDuration, lblParameterValue_deviceTestDuration_PTR, AttributeType.READ_ONLY, string.Empty, "sec");
            Read(polling_address, lblParameterValue_polling_address_PTR, AttributeType.READ_ONLY);
            // Same control passed twice, so the value is only fetched into the node box.
            Read(sensorState_dv, sensorState_dv, AttributeType.READ_ONLY);
            // Loop current is copied from the proof-test page rather than read again.
            lblParameterValue_loopCurrent_PTR.Content = lblParameterValue_loopCurrent_proofTest.Content;

            Read_Proof_Test_Report();

        }


        #endregion

        #region UIP_Controls Methods and Functions

        /// <summary>
        /// Starts the partial proof test after several checks, each of which shows a message and
        /// stops. The page must be fully read, the device must have the option, no edits may be
        /// unsaved and write protection must be off; only then is the user asked to confirm.
        /// </summary>
        private void ExecuteMethod_partial_proof_test_method(object sender, RoutedEventArgs e)
        {
            #region Validate readpage and reset
            //validate readpage / saved
            if (!IsPageReadComplete())
            {
                this._frame.FrameUi.ShowMessageBox("Reading Device configuration, please wait...",
                    string.Empty,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);
                return;
            }

            // Bit value 2 of upgradeOptions marks the option: "6" gives 6 & 2 = 2 and proceeds,
            // while "5" gives 0 and stops.
            if ((Convert.ToInt16(upgradeOptions.Text) & 2).Equals(0))
            {
                this._frame.FrameUi.ShowMessageBox("This feature is not available in this transmitter.",
                    string.Empty,
                    System.Windows.MessageBoxButton.OK);
                return;
            }

            if (!IsPageSaveComplete())
            {
                this._frame.FrameUi.ShowMessageBox("There are unsaved changes on this page.",
                    string.Empty,
                    System.Windows.MessageBoxButton.OK);
                return;
            }

            // The button and the duration box are locked before the write-protect check, which
            // unlocks them again if it blocks.
            partial_proof_test_method.IsEnabled = false;
            txtParameterValue_deviceTestDuration_proofTest.IsEnabled = false;

            if (IsWriteProtectEnabled())
            {
                partial_proof_test_method.IsEnabled = true;
                txtParameterValue_deviceTestDuration_proofTest.IsEnabled = true;
                return;
            }
            #endregion
            InitializeControlsForMethodExecution(sender);
            // The "Yes" button leads into btnMethodExecutionOk_Click at step 1; "No" closes the
            // window.
            ACKNOWLEDGE("Do you want to initiate Proof-Test?", "Yes", "No");
        }

        #endregion

        #region Executing Method Event Handlers

        /// <summary>
        /// Advances the running method by one step per OK click, keyed first by the starting
        /// button's name and then by execStepNo.
        /// </summary>
        private void btnMethodExecutionOk_Click(object sender, RoutedEventArgs e)
        {
            switch (executingMethodSender)
            {
                #region PartialProofTest Button
                case "partial_proof_test_method":
                    {
                        switch (execStepNo)
                        {
                            // Step 1 moves to 2 before sending command 204 and shows a message
                            // without buttons.
                            case 1:
                                {
                                    execStepNo++;
                                    PUT_MESSAGE("Checking status...");
                                    Send(204, string.Empty);
                                    break;
                                }

                            // Step 2 ignores the click.
                            case 2:
                                {
                                    break;
                                }

                            // Step 3 moves to 4, clears the report boxes and sends command 202.
                            case 3:
                                {
                                    execStepNo++;
                                    InitializeProofTestReport();
                                    PUT_MESSAGE("Initiating proof-test...");
                                    Send(202, string.Empty);
                                    break;
                                }

                            // Step 100 closes the prompt, shows the state image set for this
                            // output type and hides all its state images, so only the one set by
                            // DecodeProofTestStatus can show, then builds the report.
                            case 100:
                                {
                                    CloseMethodWindow();

                                    if (primary_variable_code.Text.Equals("0"))
                                    {
                                        imgProofTestOutputState.Visibility = System.Windows.Visibility.Visible;

                                        imgProofTestOutputStateLowAlarm.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestOutputStateOFF.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestOutputStateON.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestOutputStateHighAlarm.Visibility = System.Windows.Visibility.Hidden;
                                    }
                                    else
                                    {
                                        imgProofTestNonOutputState.Visibility = System.Windows.Visibility.Visible;

                                        imgProofTestNonOutputStateLowAlarm.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateOFF.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateON.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateHighAlarm.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateLowSaturation.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateRamping.Visibility = System.Windows.Visibility.Hidden;
                                        imgProofTestNonOutputStateHighSaturation.Visibility = System.Windows.Visibility.Hidden;
                                    }

                                    GenerateProofTestReport();
                                    break;
                                }
                            // Step 200 only closes the window.
                            case 200:
                                {
                                    CloseMethodWindow();
                                    break;
                                }
                        }
                        break;
                    }
                #endregion
            }
        }

        /// <summary>
        /// Cancel closes the window at any step with no device command.
        /// </summary>
        private void btnMethodExecutionCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseMethodWindow();
        }

        /// <summary>
        /// Ends a method run: hides the prompt and re-enables Save, Refresh, the proof-test button
        /// and the duration box.
        /// </summary>
        private void CloseMethodWindow()
        {
            canvasMethodExecution.Visibility = System.Windows.Visibility.Hidden;
            btnSave.IsEnabled = true;
            btnRefresh.IsEnabled = true;
            // Only the display name is cleared; executingMethodSender and execStepNo keep their
            // values until InitializeControlsForMethodExecution runs again.
            executingMethod = string.Empty;
            partial_proof_test_method.IsEnabled = true;
            txtParameterValue_deviceTestDuration_proofTest.IsEnabled = true;
        }
        #endregion
    }
}
