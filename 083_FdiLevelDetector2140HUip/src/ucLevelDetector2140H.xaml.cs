/*
 * Drives a device proof test and its report inside a user control. A step-numbered state machine
 * reacts to each new command reply, sends further commands, polls the device and writes a pass or
 * fail result into the report. Other TextChanged handlers react to values the UI has read: they
 * relabel currents and model text and lay out the report canvas again. The state machine shares
 * execStepNo, executingMethodSender, execCommandDataBytes and proof_test_status, so the current
 * step decides how the next reply is read. Editable values are tied to marker images through
 * parallel arrays built in InitializeEditMap, and these must exist before any GetEditMappedImage
 * lookup.
 */
namespace Fdi.LevelDetector2140HUip
{
    using System;
    using System.Windows;
    using System.Threading;
    using System.Windows.Input;
    using System.Security.Principal;
    using System.Windows.Media.Imaging;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Fdi.Dtm.Ui;
    using Fdi.DeviceAccess;

    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
        #region executionTab methods

        /*********************************execCommandNumber data recipient********************************************/
        private void execCommandNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty command number does nothing here, so setting the box to empty never
            // advances the state machine; every non-empty change reads the reply held in
            // execCommandDataBytes.
            if (!this.execCommandNumber.Text.Equals(String.Empty))
            {
                String labelValue;

                /**
                 * Implementation of device specific COMMANDS
                 **/

                #region COMMANDS

                switch (executingMethodSender)
                {
                    #region partial_proof_test_method

                    // Only the partial proof test method is handled; any other
                    // executingMethodSender value leaves the step number and the UI unchanged.
                    case "partial_proof_test_method":

                        // execStepNo selects how this reply is read: 2 checks the status, 4 starts
                        // the command 204 loop, 5 and 6 alternate while polling, and 99 shows the
                        // final current. Any other step number, including the 3 and 200 set below,
                        // falls through without action.
                        switch (this.execStepNo)
                        {
                            case 2: /**step2**/

                                // Characters 4 and 5 of the reply are parsed as one base-16 byte,
                                // so the reply needs at least six characters; for example "08"
                                // there gives 8 and "F9" gives 249, with a range of 0 to 255.
                                proof_test_status = System.Convert.ToInt16(this.execCommandDataBytes.Substring(4, 2), 16);

                                // Only a status of exactly 8 lets the test go ahead. Every other
                                // value is reported as a test already running, and the step is set
                                // to 200, which has no case below, so later replies are ignored.
                                if (proof_test_status.Equals(8))
                                {
                                    this.execStepNo++; /**go to step3 in order to set the device in Proof Test Transmitter Mode**/

                                    ACKNOWLEDGE("Warning - Loop should be removed from automatic control.", "Ok", "Cancel"); /**User awareness warning message**/
                                }
                                else
                                {
                                    this.execStepNo = 200; /**step := run failure**/
                                    ACKNOWLEDGE("Proof-Test is already running.\n\nIt may have been initiated automatically by the device, locally by a user or by another master.", "Ok", String.Empty);
                                }

                                break;

                            case 4: /**Transmitter Proof Test switch to command 204*/

                                // The step advances before Send so that the reply to command 204
                                // is read by the step 5 branch.
                                this.execStepNo++; /**step := 5**/

                                // The warning canvas hidden here is made visible again by every
                                // path that ends the run at step 5.
                                canvasMethodExecution.Visibility = Visibility.Hidden; /**hide the acknowledge warning messages**/

                                Send(204, String.Empty);
                                break;

                            case 5: /**get proof test status**/

                                int bytes_length = this.execCommandDataBytes.Length;

                                // An empty reply at step 5 ends the run as a failure, with the
                                // same cleanup and report marking as an explicit fault status.
                                if (bytes_length.Equals(0))
                                {
                                    // After step 99 is set, the next non-empty command number
                                    // change goes to the final branch, which shows the loop
                                    // current and asks the user to acknowledge.
                                    this.execStepNo = 99;

                                    /***get mapped variables back to proof test input status***/

                                    imgProofTestOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                    imgProofTestOutputStateOFF.Visibility = Visibility.Hidden;
                                    imgProofTestOutputStateON.Visibility = Visibility.Hidden;
                                    imgProofTestOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateOFF.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateON.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateLowSaturation.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateRamping.Visibility = Visibility.Hidden;
                                    imgProofTestNonOutputStateHighSaturation.Visibility = Visibility.Hidden;

                                    // The eleven output and non-output state images are hidden in
                                    // four separate places in step 5, so an image added to one of
                                    // these lists has to be added to all of them.
                                    canvasMethodExecution.Visibility = Visibility.Visible;

                                    /**if we reached this message prior to the sanity check, the uip communication process most probably failed**/
                                    lblParameterValue_sensorStatus_PTR.Content = "Faulty";
                                    // Faulty and the failed check box are set together; the pass
                                    // path sets the passed check box instead, and neither path in
                                    // this handler clears the box it does not set.
                                    chkParameterValue_failed_PTR.IsChecked = true;

                                    Send(3, String.Empty); /**stop the PTR transmitter mode*/

                                    PUT_MESSAGE("Proof-Test Failed");
                                }
                                else
                                {
                                    // Same parse as in step 2: characters 4 and 5 of the reply
                                    // read as a hex byte.
                                    proof_test_status = System.Convert.ToInt16(this.execCommandDataBytes.Substring(4, 2), 16); /**get transmitter current Proof-Test Routine Status**/

                                    // Status 0 passes and 249 fails. Statuses 1 to 10 keep polling
                                    // through step 6, and any other value ends the run as a
                                    // failure.
                                    switch (proof_test_status)
                                    {
                                        case 0: /**NO FAULT**/

                                            // The pass path has the same cleanup as the failure
                                            // paths, except that the status reads Healthy and the
                                            // passed check box is ticked.
                                            this.execStepNo = 99;

                                            /***get mapped variables back to proof test input status***/

                                            imgProofTestOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateOFF.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateON.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateOFF.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateON.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateLowSaturation.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateRamping.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateHighSaturation.Visibility = Visibility.Hidden;

                                            canvasMethodExecution.Visibility = Visibility.Visible;

                                            /**Proof Test Result information **/
                                            lblParameterValue_sensorStatus_PTR.Content = "Healthy";
                                            chkParameterValue_passed_PTR.IsChecked = true;

                                            Send(3, String.Empty); /**stop the PTR transmitter mode*/

                                            PUT_MESSAGE("Proof-Test sequence complete.\n\nNo faults detected.");

                                            break;

                                        case 249: /**FAULT: user aborted process**/

                                            // Same ending as the empty-reply case: step 99, hidden
                                            // state images, Faulty status and command 3.
                                            this.execStepNo = 99;

                                            /***get mapped variables back to proof test input status***/

                                            imgProofTestOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateOFF.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateON.Visibility = Visibility.Hidden;
                                            imgProofTestOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateOFF.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateON.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateLowSaturation.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateRamping.Visibility = Visibility.Hidden;
                                            imgProofTestNonOutputStateHighSaturation.Visibility = Visibility.Hidden;

                                            canvasMethodExecution.Visibility = Visibility.Visible;

                                            /**Proof Test Result information **/
                                            lblParameterValue_sensorStatus_PTR.Content = "Faulty";
                                            chkParameterValue_failed_PTR.IsChecked = true;

                                            Send(3, String.Empty); /**stop the PTR transmitter mode*/

                                            PUT_MESSAGE("Proof-Test Failed");

                                            break;

                                        default:
                                            // The bounds are exclusive. For example, 3 goes on to
                                            // step 6, while 11 or 250 drops to the failure branch
                                            // below.
                                            if (proof_test_status > 0 && proof_test_status < 11)
                                            {
                                                // Because the step advances before Send, the reply
                                                // to command 3 is read by step 6. Step 6 then
                                                // resends 204 and returns to step 5, and polling
                                                // repeats until the status is 0, 249 or out of
                                                // range, or the reply is empty.
                                                this.execStepNo++; /**FAULT: proceed to step 6**/

                                                Send(3, String.Empty); /**stop the PTR transmitter mode*/

                                                // DecodeProofTestStatus gets the parsed status after
                                                // command 3 has been sent.
                                                DecodeProofTestStatus(proof_test_status); /**decode the proof test status**/
                                            }
                                            else
                                            {
                                                this.execStepNo = 99; /**state machine skip everything, it has hit an invalid proof test status**/

                                                /***get mapped variables back to proof test input status***/

                                                imgProofTestOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                                imgProofTestOutputStateOFF.Visibility = Visibility.Hidden;
                                                imgProofTestOutputStateON.Visibility = Visibility.Hidden;
                                                imgProofTestOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateLowAlarm.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateOFF.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateON.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateHighAlarm.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateLowSaturation.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateRamping.Visibility = Visibility.Hidden;
                                                imgProofTestNonOutputStateHighSaturation.Visibility = Visibility.Hidden;

                                                canvasMethodExecution.Visibility = Visibility.Visible;

                                                /**Proof Test Result information **/
                                                lblParameterValue_sensorStatus_PTR.Content = "Faulty";
                                                chkParameterValue_failed_PTR.IsChecked = true;

                                                Send(3, String.Empty); /**stop the PTR transmitter mode*/

                                                PUT_MESSAGE("Proof-Test Failed");
                                            }
                                            break;
                                    }
                                }

                                break;

                            case 6: /**check for current command 204 mA value**/

                                // Stepping back to 5 before sending again makes steps 5 and 6
                                // alternate. Each 204 reply is status-checked at step 5, and each
                                // reply after it is read here as a loop current.
                                --this.execStepNo; /**step := 5**/

                                // The first eight hex characters of the reply, four bytes, are
                                // turned into the loop current by FloatForByteArray. The n2 format
                                // then gives two decimals, so 4.5 shows as "4.50 mA".
                                Single output_loop_cur = FloatForByteArray(this.execCommandDataBytes.Substring(0, 8));

                                labelValue = output_loop_cur.ToString("n2") + " mA";

                                lblParameterValue_loopCurrent_proofTest.Content = labelValue;

                                // Waits 100 ms on the thread running this handler before the next
                                // 204 request, which spaces out the polls.
                                Thread.Sleep(100);

                                Send(204, String.Empty); /**iterate the test; send command again**/
                                break;

                            case 99:

                                // Step 100 has no case here, so this is the last reply the method
                                // acts on.
                                ++this.execStepNo; /**step := 100**/

                                // Reads the loop current from the first eight hex characters of
                                // the reply, in the same way as step 6.
                                lblParameterValue_loopCurrent_proofTest.Content = FloatForByteArray(this.execCommandDataBytes.Substring(0, 8)).ToString("n2") + " mA";

                                ACKNOWLEDGE("Note - Loop may be returned to automatic control.", "Ok", String.Empty); /**User awareness warning message**/

                                break;
                        }

                        break;

                    #endregion
                }

                #endregion
            }
        }

        #endregion


        /*************************************TEXTBOX VALIDATIONS********************************************************/
        #region txtParameterValue_PreviewTextInput

        private void txtParameterValue_UInt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text that int.TryParse cannot read, such as a letter or a lone
            // minus sign. For digits that pass, the box's mapped marker image is reset and shown.
            int result;

            Image img = null;

            if (int.TryParse(e.Text, out result).Equals(false)) e.Handled = true;

            if (e.Handled.Equals(false))
            {
                // Only a text box listed in InitializeEditMap gets an image back; any other box
                // gets null and no marker is shown.
                img = GetEditMappedImage(((TextBox)sender));

                if (img != null)
                {
                    // SetImageAfterRead leaves the image hidden, so it has to be made visible
                    // afterwards for the changed marker to appear.
                    SetImageAfterRead(img); /**hide out of limit message image and make edit change available**/

                    img.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion

        #region txtParameterValue_PreviewTextInput6

        /// <summary>
        /// Unlike the numeric handler, this one accepts any text. It also enables the save and back
        /// buttons, but only when the box has a mapped image.
        /// </summary>
        private void txtParameterValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Image img = null;

            img = GetEditMappedImage(((TextBox)sender));

            if (img != null)
            {
                SetImageAfterRead(img); /**hide out of limit message image and make edit change available**/

                img.Visibility = Visibility.Visible;

                btnSave.IsEnabled = true;
                btnRefresh.IsEnabled = true;
            }   
        }

        #endregion

        #region txtParameterValue_PreviewKeyDown

        /// <summary>
        /// Delete and Backspace are watched here because they change the text without raising
        /// PreviewTextInput; other keys are left to the text input handlers.
        /// </summary>
        private void txtParameterValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Image img = null;

            if ((e.Key.Equals(Key.Delete)) || (e.Key.Equals(Key.Back)))
            {
                img = GetEditMappedImage(((TextBox)sender));

                if (img != null)
                {
                    SetImageAfterRead(img); /**hide out of limit message image and make edit change available**/

                    img.Visibility = Visibility.Visible;

                    btnSave.IsEnabled = true;
                    btnRefresh.IsEnabled = true;
                }
            }
        }

        #endregion

        #region txtParameterValue_PreviewKeyDown2

        /// <summary>
        /// Runs before the key is applied, so the check sees the name box as it was before this key
        /// press.
        /// </summary>
        private void txtParameterValue_performedBy_PTR_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (txtParameterValue_performedBy_PTR.Text.Equals(string.Empty))
            {
                btnSave.IsEnabled = false;
            }
            else
            {
                btnSave.IsEnabled = true;
            }
        }

        #endregion

        /**********************************during TEXT CHANGED METHODS****************************************/

        /*device model indicator event handler*/

        #region modelTypeAndTemp_TextChanged

        private void modelTypeAndTemp_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Model text containing the substring SIS selects the second model string; any
                // other text, including empty text, gets the first.
                if (!(this.modelTypeAndTemp.Text.Contains("SIS")))
                {
                    _deviceModel = "2140 Vibrating Fork Liquid Level Detector";
                }
                else
                {
                    _deviceModel = "2140:SIS Vibrating Fork Liquid Level Detector";
                }

                // The report title is rebuilt as a fixed prefix followed by the model string each
                // time the model text changes.
                lblProofTestReportTitleValue.Content = "Pelvato " + _deviceModel;
            }
            catch (System.Exception ex)
            {
                // Errors go to HandleException with false as the last argument instead of leaving
                // the event handler.
                HandleException("modelTypeAndTemp_TextChanged", ex, false);
            }
        }

        #endregion

        /*Universal revision event handler*/

        #region universal_revision_TextChanged

        private void universal_revision_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Convert.ToInt16 throws on empty or non-numeric text, which lands in the catch
                // and skips every read for that change. Only revision 7 reads longTag.
                if (System.Convert.ToInt16(universal_revision.Text).Equals(7))
                {
                    Read(longTag, longTag, AttributeType.INPUT);
                }

                // These three reads run for every numeric revision, and the two alarm levels are
                // shown with an mA suffix.
                Read(deviceTestDuration, txtParameterValue_deviceTestDuration_proofTest, AttributeType.INPUT);
                Read(high_alarm_level, lblParameterValue_high_alarm_level_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                Read(low_alarm_level, lblParameterValue_low_alarm_level_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");

                // A new, empty ListBox is assigned before Subscribe_DynamicVariables runs, so each
                // revision change starts that list afresh.
                _dynamicParamerVariablesList = new ListBox();
                Subscribe_DynamicVariables(); /**subscribe for LOOP CURRENT and SENSOR STATUS dynamic variables**/
            }
            catch (System.Exception ex)
            {
                HandleException("universal_revision_TextChanged", ex, false);
            }
            
        }

        #endregion

        /*Sensor status event handler*/

        #region sensorState_dv_TextChanged

        private void sensorState_dv_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!sensorState_dv.Text.Equals(string.Empty))
            {
                // Values below 0.5 read as Dry, and 0.5 or above as Wet; for example 0 gives Dry
                // and 1 gives Wet. Empty text leaves the label unchanged.
                if (System.Convert.ToDouble(sensorState_dv.Text) < 0.5)
                {
                    lblParameterValue_sensorState_PTR.Content = "Dry";
                }
                else
                {
                    lblParameterValue_sensorState_PTR.Content = "Wet";
                }
            }
        }

        #endregion

        /*Current output mode event handler*/

        #region currOutMode_TextChanged

        private void currOutMode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The output mode only changes the proof-test current labels while the primary
            // variable code is 0. For other codes, process_variable_code writes 4.00 and 20.00 mA
            // instead.
            if (primary_variable_code.Text.Equals("0"))
            {
                string currOutMode_TargetText = this.currOutMode.Text;

                // Fixed modes write constant labels, and Custom reads both levels from the device.
                // Text matching no case leaves the labels as they were.
                switch (currOutMode_TargetText)
                {
                    case "4 mA Off - 20 mA On":
                        lblParameterValue_customOffCurr_proofTest.Content = "4.00 mA";
                        lblParameterValue_customOnCurr_proofTest.Content = "20.00 mA";
                        break;

                    case "8 mA Off - 16 mA On":
                        lblParameterValue_customOffCurr_proofTest.Content = "8.00 mA";
                        lblParameterValue_customOnCurr_proofTest.Content = "16.00 mA";
                        break;

                    case "Custom":
                        Read(customOffCurr, lblParameterValue_customOffCurr_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                        Read(customOnCurr, lblParameterValue_customOnCurr_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                        break;

                    case "LevelTester": /**FD-37095**/
                        lblParameterValue_customOffCurr_proofTest.Content = "6.00 mA";
                        lblParameterValue_customOnCurr_proofTest.Content = "14.00 mA";
                        break;
                }

                // Both current markers are hidden and reset to the changed icon, whichever case
                // ran.
                SetImageAfterRead(imgParameterName_customOffCurr_proofTest);
                SetImageAfterRead(imgParameterName_customOnCurr_proofTest);
            }
        }

        #endregion

        /*evaluate the if all the parameters were read successfully so the edits might get available*/

        #region txtParameterValue_TextChanged

        private void txtParameterValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing happens until PageFilledValidation returns true. After that, every further
            // text change repeats the layout and overwrites the performed-by name.
            if (PageFilledValidation())
            {
                partial_proof_test_method.IsEnabled = true;
                txtParameterValue_deviceTestDuration_proofTest.IsEnabled = true;

                /**show the report canvas and enables the back and save report buttons**/
                canvasProofTestReport.Visibility = Visibility.Visible;

                // The refresh button is reused as Back, and Save as Save Report, once the report
                // canvas is shown.
                btnRefresh.Content = "Back";
                btnRefresh.Visibility = Visibility.Visible;

                btnSave.Content = "Save Report";
                btnSave.IsEnabled = true;
                btnSave.Visibility = Visibility.Visible;

                // Code 0 gets the layout with the application sections shown. Every other code,
                // including empty text, hides those sections and moves the first five canvases 25
                // units higher, for example 425 to 400 and 1170 to 1145.
                switch (primary_variable_code.Text)
                {
                    case "0": /**applied**/
                        canvasProofTestReportDeviceStatusApplication.Visibility = Visibility.Visible;
                        Canvas.SetTop(canvasProofTestReportDeviceStatusOther, 50); /**device status**/

                        Canvas.SetTop(canvasProofTestReportVerificationResults, 425);
                        Canvas.SetTop(canvasProofTestReportProofTestSequence, 720);
                        Canvas.SetTop(canvasProofTestReportDeviceConfiguration, 1170);

                        canvasProofTestReportDeviceConfigurationApplication.Visibility = Visibility.Visible;
                        Canvas.SetTop(canvasProofTestReportDeviceConfigurationOther, 50); /**device config top**/

                            // The Custom canvas takes 50 units. In Custom mode, range limits,
                            // security and mapped variables sit at 275, 325 and 550 instead of
                            // 225, 275 and 500.
                            Canvas.SetTop(canvasProofTestReportDeviceConfigurationCurrentOutputMode, 200);

                            /**only shows when on applied mode**/
                            if (this.currOutMode.Text.Equals("Custom"))
                            {
                                this.canvasProofTestReportCustom.Visibility = Visibility.Visible;

                                Canvas.SetTop(canvasProofTestReportDeviceConfigurationRangeLimits, 275);
                                Canvas.SetTop(canvasProofTestReportSecurity, 325);
                                Canvas.SetTop(canvasProofTestReportMappedVariables, 550);
                            }
                            else
                            {
                                this.canvasProofTestReportCustom.Visibility = Visibility.Hidden;

                                Canvas.SetTop(canvasProofTestReportDeviceConfigurationRangeLimits, 225);
                                Canvas.SetTop(canvasProofTestReportSecurity, 275);
                                Canvas.SetTop(canvasProofTestReportMappedVariables, 500);
                            }

                            // In the code 0 layout the saturation part of security is hidden and
                            // the rest moves up to 100; the other layout shows it and places the
                            // rest at 150.
                            this.canvasProofTestReportSecuritySaturation.Visibility = Visibility.Hidden;
                            Canvas.SetTop(canvasProofTestReportSecurityOther, 100);

                        // For models whose text contains SIS, the scaled variable sections are
                        // hidden and alerts move up to 125. Other models keep whatever visibility
                        // those canvases already had.
                        if (this.modelTypeAndTemp.Text.Contains("SIS"))
                        {
                            this.canvasProofTestReportScaledVariable.Visibility = Visibility.Hidden;
                            Canvas.SetTop(canvasProofTestReportAlerts, 125);
                            this.canvasProofTestReportSVAlerts.Visibility = Visibility.Hidden;
                        }

                        break;

                    default: /**not applied**/
                        canvasProofTestReportDeviceStatusApplication.Visibility = Visibility.Hidden;
                        Canvas.SetTop(canvasProofTestReportDeviceStatusOther, 25); /**device status**/

                        Canvas.SetTop(canvasProofTestReportVerificationResults, 400);
                        Canvas.SetTop(canvasProofTestReportProofTestSequence, 695);
                        Canvas.SetTop(canvasProofTestReportDeviceConfiguration, 1145);

                        canvasProofTestReportDeviceConfigurationApplication.Visibility = Visibility.Hidden;
                        Canvas.SetTop(canvasProofTestReportDeviceConfigurationOther, 25); /**device config top**/

                        canvasProofTestReportDeviceConfigurationCurrentOutputMode.Visibility = Visibility.Hidden;
                        // With the output mode canvas hidden, range limits move up to 175,
                        // directly under the other configuration section.
                        Canvas.SetTop(canvasProofTestReportDeviceConfigurationRangeLimits, 175);

                        Canvas.SetTop(canvasProofTestReportSecurity, 225);

                        this.canvasProofTestReportSecuritySaturation.Visibility = Visibility.Visible;
                        Canvas.SetTop(canvasProofTestReportSecurityOther, 150);

                        Canvas.SetTop(canvasProofTestReportMappedVariables, 500);
                        break;
                }

                // Fills the performed-by box with the current Windows account name, then selects
                // all and focuses it so that typing replaces the name.
                txtParameterValue_performedBy_PTR.Text = WindowsIdentity.GetCurrent().Name; /**set the identity who performed the Proof Test Report**/

                txtParameterValue_performedBy_PTR.SelectAll();
                txtParameterValue_performedBy_PTR.Focus();
            }
        }

        #endregion

        /*evaluate if an alarm and saturation levels match up to Pelvato or NAMUR standards*/

        #region alarm_level_TextChanged

        private void alarm_level_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!this.high_saturation_level.Text.Equals(String.Empty) && !this.low_saturation_level.Text.Equals(String.Empty) && !this.high_alarm_level.Text.Equals(String.Empty) && !this.low_alarm_level.Text.Equals(String.Empty))
                {
                    // Each pair of subtractions checks that a value lies within 0.0001 of its
                    // target on both sides. The first profile needs high alarm 22.5, high
                    // saturation 20.5, low alarm 3.6 and low saturation 3.8. For example, 22.50005
                    // passes, while 22.6 fails because 22.6 minus 22.5 is 0.1.
                    if ((System.Convert.ToDouble(high_alarm_level.Text) - 22.5) < 0.0001 && (22.5 - System.Convert.ToDouble(high_alarm_level.Text)) < 0.0001 && (System.Convert.ToDouble(high_saturation_level.Text) - 20.5) < 0.0001 && (20.5 - System.Convert.ToDouble(high_saturation_level.Text)) < 0.0001 && (System.Convert.ToDouble(low_alarm_level.Text) - 3.6) < 0.0001 && (3.6 - System.Convert.ToDouble(low_alarm_level.Text)) < 0.0001 && (System.Convert.ToDouble(low_saturation_level.Text) - 3.8) < 0.0001 && (3.8 - System.Convert.ToDouble(low_saturation_level.Text)) < 0.0001)
                    {
                        this.alarm_saturation_type_local.Text = "NAMUR";
                    }
                    else if ((System.Convert.ToDouble(high_alarm_level.Text) - 21.75) < 0.0001 && (21.75 - System.Convert.ToDouble(high_alarm_level.Text)) < 0.0001 && (System.Convert.ToDouble(high_saturation_level.Text) - 20.8) < 0.0001 && (20.8 - System.Convert.ToDouble(high_saturation_level.Text)) < 0.0001 && (System.Convert.ToDouble(low_alarm_level.Text) - 3.75) < 0.0001 && (3.75 - System.Convert.ToDouble(low_alarm_level.Text)) < 0.0001 && (System.Convert.ToDouble(low_saturation_level.Text) - 3.9) < 0.0001 && (3.9 - System.Convert.ToDouble(low_saturation_level.Text)) < 0.0001)
                    {
                        // The second profile uses 21.75, 20.8, 3.75 and 3.9 in the same order; any
                        // set matching neither profile is labelled Custom.
                        this.alarm_saturation_type_local.Text = "Pelvato";
                    }
                    else
                    {
                        this.alarm_saturation_type_local.Text = "Custom";
                    }
                }
            }
            catch (System.Exception ex)
            {
                HandleException("alarm_level_TextChanged", ex, false);
            }
        }

        #endregion

        #region Methods that change the status of EDIT buttons (at UIP start, after read, after set...)

        #region InitializeEditMap

        /// <summary>
        /// Index i of objParameterValueEditMap pairs with index i of imgParameterEditMap, so both
        /// arrays must keep the same order and length. The first entry is a TextBox and the other
        /// four are Labels, and this must run before either GetEditMappedImage overload is called.
        /// </summary>
        private void InitializeEditMap()
        {
            /**all the editable parameters of the UIP**/
            objParameterValueEditMap   = new object[] 
            {
                this.txtParameterValue_deviceTestDuration_proofTest,
                this.lblParameterValue_high_alarm_level_proofTest,
                this.lblParameterValue_low_alarm_level_proofTest,
                this.lblParameterValue_customOnCurr_proofTest,
                this.lblParameterValue_customOffCurr_proofTest
            };
 
            // Marker images, listed in the same order as the values above.
            imgParameterEditMap = new System.Windows.Controls.Image[]
            {
                this.imgParameterName_deviceTestDuration_proofTest,
                this.imgParameterName_high_alarm_level_proofTest, 
                this.imgParameterName_low_alarm_level_proofTest,
                this.imgParameterName_customOnCurr_proofTest,
                this.imgParameterName_customOffCurr_proofTest
            };

            /***text box array parameters for the Proof Test Report***/
            txtPRT_Parameter = new System.Windows.Controls.TextBox[]
            {
                txtParameterValue_currOutOpMode_VAR_PTR,
                txtParameterValue_sensOpMode_VAR_PTR,
                txtParameterValue_mediaDensitySel_VAR_PTR,
                txtParameterValue_sensOutDelay_VAR_PTR,
                txtParameterValue_sensFaultDelay_VAR_PTR,
                txtParameterValue_dryForkFreq_VAR_PTR,
                txtParameterValue_currOutMode_VAR_PTR,
                txtParameterValue_upperRange_value_VAR_PTR,
                txtParameterValue_lowerRange_value_VAR_PTR,
                txtParameterValue_alarm_saturation_type_local_VAR_PTR,
                txtParameterValue_loop_alarm_code_VAR_PTR,
                txtParameterValue_high_alarm_level_VAR_PTR,
                txtParameterValue_low_alarm_level_VAR_PTR,
                txtParameterValue_write_protect_VAR_PTR,
                txtParameterValue_externalButtonsAssignment_VAR_PTR,
                txtParameterValue_localKeysControl_VAR_PTR,
                txtParameterValue_loiPasswordProtection_VAR_PTR,
                txtParameterAssign_pv_VAR_PTR,
                txtParameterAssign_sv_VAR_PTR,
                txtParameterAssign_tv_VAR_PTR,
                txtParameterAssign_qv_VAR_PTR,
                txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR,
                txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR,
                txtParameterValue_outputSensFreq_alert_mode_VAR_PTR,
                txtParameterValue_scaled_point_x_1_VAR_PTR,
                txtParameterValue_scaled_point_x_2_VAR_PTR,
                txtParameterValue_scaled_point_y_1_VAR_PTR,
                txtParameterValue_scaled_point_y_2_VAR_PTR,
                txtParameterValue_scaled_units_string_long_VAR_PTR,
                txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR,
                txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR,
                txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR
            };
        }

        #endregion

        #region SetImageAfterRead

        /// <summary>
        /// Hides the marker, drops any out-of-range tooltip and swaps in the changed icon. Callers
        /// that want the marker seen set Visibility afterwards.
        /// </summary>
        private void SetImageAfterRead(Image img)
        {
            img.Visibility = System.Windows.Visibility.Hidden;

            img.ToolTip = null;

            string iconUri = "value changed.ico";

            BitmapImage processed_icon = new BitmapImage();
            processed_icon.BeginInit();
            // IgnoreImageCache makes each call load the icon file again instead of reusing a
            // cached image.
            processed_icon.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            processed_icon.UriSource = new Uri(iconUri, UriKind.Relative);
            processed_icon.EndInit();

            img.Source = processed_icon;
        }

        #endregion

        #region SetImageOutOfLimit

        /// <summary>
        /// Counterpart of SetImageAfterRead: it attaches a range tooltip, swaps in the help image
        /// and shows the marker at once.
        /// </summary>
        private void SetImageOutOfLimit(Image img)
        {
            ToolTip myToolTip1 = new ToolTip();
            myToolTip1.Content = "The value was out of range.";

            img.ToolTip = myToolTip1;

            string iconUri = "help.jpg";

            BitmapImage processed_icon = new BitmapImage();
            processed_icon.BeginInit();
            processed_icon.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            processed_icon.UriSource = new Uri(iconUri, UriKind.Relative);
            processed_icon.EndInit();

            img.Source = processed_icon;
            img.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region GetEditMappedImage (by LAbel)

        /// <summary>
        /// Scans the edit map for a Label with the same Name and returns the image at that index,
        /// or null when none matches. The type is tested through ToString, whose text for a Label
        /// begins with its full type name.
        /// </summary>
        private System.Windows.Controls.Image GetEditMappedImage(System.Windows.Controls.Label lblObj)
        {
            System.Windows.Controls.Image ret = null;

            for (int i = 0; i < objParameterValueEditMap.Length; i++)
            {
                if (objParameterValueEditMap[i].ToString().Contains("System.Windows.Controls.Label"))
                {
                    if (((Label)objParameterValueEditMap[i]).Name.Equals(lblObj.Name))
                    {
                        ret = imgParameterEditMap[i];
                        break;
                    }
                }
            }

            return ret;
        }

        #endregion

        #region GetEditMappedImage (by TextBox)

        /// <summary>
        /// Same lookup for TextBox entries; with the current map, only the test duration box can
        /// match.
        /// </summary>
        private System.Windows.Controls.Image GetEditMappedImage(System.Windows.Controls.TextBox tbObj)
        {
            System.Windows.Controls.Image ret = null;

            for (int i = 0; i < objParameterValueEditMap.Length; i++)
            {
                if (objParameterValueEditMap[i].ToString().Contains("System.Windows.Controls.TextBox"))
                {
                    if (((TextBox)objParameterValueEditMap[i]).Name.Equals(tbObj.Name))
                    {
                        ret = imgParameterEditMap[i];
                        break;
                    }
                }               
            }

            return ret;
        }

        #endregion

        #endregion

        /*varibles code event handler*/

        #region variable_code_TextChanged

        private void variable_code_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The sender's Name decides what gets updated, so one handler serves all four variable
            // code boxes.
            process_variable_code((TextBox)sender);
        }

        #endregion

        #region process_variable_code

        private void process_variable_code(TextBox variable_code)
        {
            // A box name other than the four listed does nothing.
            switch (variable_code.Name)
            {
                case "primary_variable_code":

                    // The primary assignment text is refreshed before the layout that depends on
                    // the code.
                    primary_variable_assign.Text = GetVariableName(variable_code.Text);

                    switch (variable_code.Text)
                    {
                        // Code 0 shows the output-state images and hides the saturation labels. It
                        // also reapplies the output mode currents, because currOutMode_TextChanged
                        // only does so while the code is 0.
                        case "0": /**LOOP CURRENT**/

                            rangeUnits.Text = string.Empty;

                            /**gather all the commands only valid for these variable codes**/
                            imgProofTestOutputState.Visibility = Visibility.Visible;
                            imgProofTestNonOutputState.Visibility = Visibility.Hidden;

                            SetImageAfterRead(imgParameterName_high_saturation_level_proofTest);
                            SetImageAfterRead(imgParameterName_low_saturation_level_proofTest);

                            lblProofTestReport_high_saturation_level.Visibility = Visibility.Hidden;
                            lblProofTestReport_low_saturation_level.Visibility = Visibility.Hidden;

                            imgProofTestNonOutputStateReport.Visibility = Visibility.Hidden;
                            imgProofTestOutputStateReport.Visibility = Visibility.Visible;
                            
                            /**current output mode needs to be read again by new variable configuration**/
                            if (!this.currOutMode.Text.Equals(String.Empty))
                            {
                                string currOutMode_TargetText = this.currOutMode.Text;

                                switch (currOutMode_TargetText)
                                {
                                    case "4 mA Off - 20 mA On":
                                        lblParameterValue_customOffCurr_proofTest.Content = "4.00 mA";
                                        lblParameterValue_customOnCurr_proofTest.Content = "20.00 mA";
                                        break;

                                    case "8 mA Off - 16 mA On":
                                        lblParameterValue_customOffCurr_proofTest.Content = "8.00 mA";
                                        lblParameterValue_customOnCurr_proofTest.Content = "16.00 mA";
                                        break;

                                    case "Custom":
                                        Read(customOffCurr, lblParameterValue_customOffCurr_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                                        Read(customOnCurr, lblParameterValue_customOnCurr_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                                        break;

                                    case "LevelTester": /**FD-37095**/
                                        lblParameterValue_customOffCurr_proofTest.Content = "6.00 mA";
                                        lblParameterValue_customOnCurr_proofTest.Content = "14.00 mA";
                                        break;
                                }

                                SetImageAfterRead(imgParameterName_customOffCurr_proofTest);
                                SetImageAfterRead(imgParameterName_customOnCurr_proofTest);
                            }
                            break;

                        default: /**NOT LOOP CURRENT**/

                            // Only code 2 sets Hz; other non-zero codes leave the units text as it
                            // was.
                            if (variable_code.Text.Equals("2"))
                            {
                                rangeUnits.Text = "Hz";
                            }

                            imgProofTestNonOutputState.Visibility = Visibility.Visible;
                            imgProofTestOutputState.Visibility = Visibility.Hidden;

                            lblProofTestReport_high_saturation_level.Visibility = Visibility.Visible;
                            lblProofTestReport_low_saturation_level.Visibility = Visibility.Visible;

                            // Every non-zero code shows 4.00 and 20.00 mA, whatever the output
                            // mode.
                            lblParameterValue_customOffCurr_proofTest.Content = "4.00 mA";
                            lblParameterValue_customOnCurr_proofTest.Content = "20.00 mA";

                            SetImageAfterRead(imgParameterName_customOffCurr_proofTest);
                            SetImageAfterRead(imgParameterName_customOnCurr_proofTest);

                            // Saturation levels are read only for non-zero codes, where their
                            // report labels are visible.
                            Read(high_saturation_level, lblParameterValue_high_saturation_level_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");
                            Read(low_saturation_level, lblParameterValue_low_saturation_level_proofTest, AttributeType.FDI_ATTRIBUTE_AS_CONTROL, String.Empty, "mA");

                            imgProofTestNonOutputStateReport.Visibility = Visibility.Visible;
                            imgProofTestOutputStateReport.Visibility = Visibility.Hidden;

                            break;
                    }

                    /**read command 0 variables each time from a variable perspective**/
                    Read_General();

                    break;

                case "secondary_variable_code":
                    // Secondary, tertiary and quaternary codes only rename their assignment box;
                    // no reads or layout changes follow.
                    secondary_variable_assign.Text = GetVariableName(variable_code.Text);
                    break;

                case "tertiary_variable_code":
                    tertiary_variable_assign.Text = GetVariableName(variable_code.Text);
                    break;

                case "quaternary_variable_code":
                    quaternary_variable_assign.Text = GetVariableName(variable_code.Text);
                    break;
            }
        }

        #endregion
    }
}
