/*
 * Reads device parameters into this control and fills the proof-test report screen from them.
 * Button captions hold the screen state: btnRefresh_Click acts on "Refresh" or "Back" and
 * btnSave_Click on "Save" or "Save Report", and GoBackToLandingScreen puts the captions back to
 * "Save" and "Refresh". The model text read into modelTypeAndTemp decides whether the
 * scaled-variable parameters are read and checked: any model whose text contains "SIS" skips them.
 * Both button actions that talk to the device first wait for the initial read, using the first
 * five edit-map icons as the signal. DefineStyles sets the base font for the MigraDoc report
 * document.
 */
#region Using Directives
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Fdi.Dtm.Ui;
using Fdi.Frame;
using Fdi.DeviceAccess;

using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;


using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;

using Microsoft.Win32;
#endregion

namespace Fdi.LevelDetector2140HUip
{
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {       

        #region Private Methods

        /// <summary>
        /// Maps a variable code string to its display name. Codes "0" to "5" each have a name, for
        /// example "3" gives "Electronics Temp.". Any other code, including null or "6", matches no
        /// case and returns an empty string.
        /// </summary>
        private string GetVariableName(string variable_code)
        {
            string variableName = string.Empty;
            switch (variable_code)
            {
                case "0":
                    variableName = "Output State";
                    break;
                case "1":
                    variableName = "Sensor State";
                    break;
                case "2":
                    variableName = "Sensor Frequency";
                    break;
                case "3":
                    variableName = "Electronics Temp.";
                    break;
                case "4":
                    variableName = "Terminal Voltage";
                    break;
                case "5":
                    variableName = "Scaled Variable";
                    break;
            }
            return variableName;
        }

        /// <summary>
        /// Reads the general configuration parameters, passing each parameter as both the source
        /// and the target argument of Read. The model text read here is later used by
        /// Read_Proof_Test_Report and PageFilledValidation to tell SIS models from others, so it
        /// must be filled before they run.
        /// </summary>
        private void Read_General()
        {
            Read(modelTypeAndTemp, modelTypeAndTemp, AttributeType.TEXT);
            Read(currOutMode, currOutMode, AttributeType.TEXT);
            Read(write_protect, write_protect, AttributeType.TEXT);

            Read(customOffCurr, customOffCurr, AttributeType.INPUT);
            Read(customOnCurr, customOnCurr, AttributeType.INPUT);
            Read(high_alarm_level, high_alarm_level, AttributeType.INPUT);
            Read(low_alarm_level, low_alarm_level, AttributeType.INPUT);

            Read(high_saturation_level, high_saturation_level, AttributeType.INPUT);
            Read(low_saturation_level, low_saturation_level, AttributeType.INPUT);

            Read(secondary_variable_code, secondary_variable_code, AttributeType.INPUT);
            Read(tertiary_variable_code, tertiary_variable_code, AttributeType.INPUT);
            Read(quaternary_variable_code, quaternary_variable_code, AttributeType.INPUT);

            Read(scaled_units_string_long, scaled_units_string_long, AttributeType.INPUT);

            Read(tag, tag, AttributeType.INPUT);
            Read(date, date, AttributeType.INPUT);
            Read(descriptor, descriptor, AttributeType.INPUT);
            Read(message, message, AttributeType.INPUT);

            Read(upgradeOptions, upgradeOptions, AttributeType.INPUT);
            Read(loop_alarm_code, loop_alarm_code, AttributeType.TEXT);
            Read(deviceTestDuration, deviceTestDuration, AttributeType.INPUT);
            
            Read(universal_revision, universal_revision, AttributeType.INPUT);
        }
         
        /// <summary>
        /// Copies device parameters into the report controls (the names ending in PTR or starting
        /// with lblProofTestReport). The trailing string arguments give the unit or bracket text
        /// passed to Read, such as "sec", "Hz" or "mA".
        /// </summary>
        private void Read_Proof_Test_Report()
        {

            Read(date, lblParameterValue_date_PTR, AttributeType.INPUT);
            Read(descriptor, lblParameterValue_descriptor_PTR, AttributeType.INPUT);
            Read(message, lblParameterValue_message_PTR, AttributeType.INPUT);
            Read(loop_alarm_code, txtParameterValue_loop_alarm_code_VAR_PTR, AttributeType.TEXT);

            Read(currOutOpMode, txtParameterValue_currOutOpMode_VAR_PTR, AttributeType.TEXT);

            Read(sensOpMode, txtParameterValue_sensOpMode_VAR_PTR, AttributeType.TEXT);

            Read(mediaDensitySel, txtParameterValue_mediaDensitySel_VAR_PTR, AttributeType.TEXT);

            Read(sensOutDelay, txtParameterValue_sensOutDelay_VAR_PTR, AttributeType.INPUT, "sec");


            Read(sensFaultDelay, txtParameterValue_sensFaultDelay_VAR_PTR, AttributeType.INPUT, "sec");

            // Passes two extra strings here, "(" and "sec)", so the duration can be shown in
            // brackets with its unit.
            Read(deviceTestDuration, lblProofTestReport_deviceTestDuration, AttributeType.INPUT, "(", "sec)");

            Read(dryForkFreq, txtParameterValue_dryForkFreq_VAR_PTR, AttributeType.INPUT, "Hz");

            Read(currOutMode, txtParameterValue_currOutMode_VAR_PTR, AttributeType.TEXT);

            // Takes the unit from rangeUnits.Text as it stands when this call runs, so the range
            // units must already be on screen.
            Read(upperRange_value, txtParameterValue_upperRange_value_VAR_PTR, AttributeType.INPUT, rangeUnits.Text);

            Read(lowerRange_value, txtParameterValue_lowerRange_value_VAR_PTR, AttributeType.INPUT, rangeUnits.Text);

            // Passes an empty string before "mA" so that only the second extra argument is used
            // for these alarm and saturation labels.
            Read(high_alarm_level, lblProofTestReport_high_alarm_level, AttributeType.INPUT, string.Empty, "mA");



            Read(low_alarm_level, lblProofTestReport_low_alarm_level, AttributeType.INPUT, string.Empty, "mA");



            Read(high_saturation_level, lblProofTestReport_high_saturation_level, AttributeType.INPUT, string.Empty, "mA");



            Read(low_saturation_level, lblProofTestReport_low_saturation_level, AttributeType.INPUT, string.Empty, "mA");

            // Copies these two values straight from the proof-test configuration labels instead of
            // reading them from the device.
            lblProofTestReport_customOffCurr.Content = lblParameterValue_customOffCurr_proofTest.Content;

            lblProofTestReport_customOnCurr.Content = lblParameterValue_customOnCurr_proofTest.Content;

            Read(customOffCurr, txtParameterValue_customOffCurr_VAR_PTR, AttributeType.INPUT, "mA");



            Read(customOnCurr, txtParameterValue_customOnCurr_VAR_PTR, AttributeType.INPUT, "mA");



            Read(alarm_saturation_type_local, txtParameterValue_alarm_saturation_type_local_VAR_PTR, AttributeType.TEXT);

            Read(high_alarm_level, txtParameterValue_high_alarm_level_VAR_PTR, AttributeType.INPUT, "mA");

            Read(low_alarm_level, txtParameterValue_low_alarm_level_VAR_PTR, AttributeType.INPUT, "mA");

            Read(high_saturation_level, txtParameterValue_high_saturation_level_VAR_PTR, AttributeType.INPUT, "mA");

            Read(low_saturation_level, txtParameterValue_low_saturation_level_VAR_PTR, AttributeType.INPUT, "mA");

            Read(write_protect, txtParameterValue_write_protect_VAR_PTR, AttributeType.TEXT);

            Read(externalButtonsAssignment, txtParameterValue_externalButtonsAssignment_VAR_PTR, AttributeType.TEXT);

            Read(localKeysControl, txtParameterValue_localKeysControl_VAR_PTR, AttributeType.TEXT);

            Read(loiPasswordProtection, txtParameterValue_loiPasswordProtection_VAR_PTR, AttributeType.TEXT);



            Read(primary_variable_assign, txtParameterAssign_pv_VAR_PTR, AttributeType.TEXT);

            Read(secondary_variable_assign, txtParameterAssign_sv_VAR_PTR, AttributeType.TEXT);

            Read(tertiary_variable_assign, txtParameterAssign_tv_VAR_PTR, AttributeType.TEXT);

            Read(quaternary_variable_assign, txtParameterAssign_qv_VAR_PTR, AttributeType.TEXT);

            //if its 2140H

            if (!modelTypeAndTemp.Text.Contains("SIS"))
            {

                // Runs only for models whose text lacks "SIS". The scaled alert levels below take
                // their unit from scaled_units_string_long.Text at the moment each call runs.
                Read(scaled_point_x_1, txtParameterValue_scaled_point_x_1_VAR_PTR, AttributeType.INPUT, "Hz");

                Read(scaled_point_x_2, txtParameterValue_scaled_point_x_2_VAR_PTR, AttributeType.INPUT, "Hz");

                Read(scaled_point_y_1, txtParameterValue_scaled_point_y_1_VAR_PTR, AttributeType.INPUT);

                Read(scaled_point_y_2, txtParameterValue_scaled_point_y_2_VAR_PTR, AttributeType.INPUT);

                Read(scaled_units_string_long, txtParameterValue_scaled_units_string_long_VAR_PTR, AttributeType.INPUT);

                Read(scaledVariableValue_alert_hi_level, txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR, AttributeType.INPUT, scaled_units_string_long.Text);

                Read(scaledVariableValue_alert_low_level, txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR, AttributeType.INPUT, scaled_units_string_long.Text);

                Read(scaledVariableValue_alert_mode, txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR, AttributeType.TEXT);

            }

            // Reads the sensor-frequency alert settings for every model, outside the SIS check.
            Read(outputSensFreq_alert_hi_level, txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR, AttributeType.INPUT, "Hz");

            Read(outputSensFreq_alert_low_level, txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR, AttributeType.INPUT, "Hz");

            Read(outputSensFreq_alert_mode, txtParameterValue_outputSensFreq_alert_mode_VAR_PTR, AttributeType.TEXT);         

        }

        /// <summary>
        /// Returns false as soon as any required report field is empty. Entries 0 to 23 are always
        /// required, so the array needs at least 24 entries. Entries from 24 to the end are checked
        /// only for models without "SIS". Example: with 30 entries on an SIS model, only 0 to 23
        /// are checked.
        /// </summary>
        private bool PageFilledValidation()
        {
            bool retValue = true;

            //check first 24 parameters in array. These should be provided all the time
            for (int index = 0; index <= 23; index++)
            {
                if (txtPRT_Parameter[index].Text.Equals(string.Empty))
                {
                    retValue = false;
                    break;
                }
            }

            //if its 2140H also check the remaining parameters
            if (retValue && !modelTypeAndTemp.Text.Contains("SIS"))
            {
                for (int index = 24; index < txtPRT_Parameter.Length; index++)
                {
                    if (txtPRT_Parameter[index].Text.Equals(string.Empty))
                    {
                        retValue = false;
                        break;
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Leaves the report screen at once if the report was saved. Otherwise the user is asked to
        /// confirm, and only Yes leaves; No and Cancel keep the report open.
        /// </summary>
        private void GoBackToLandingScreen()
        {
            bool navigateToLandingScreen = false;

            if (isReportSaved)
            {
                navigateToLandingScreen = true;
            }
            else
            {
                if ((_frame.FrameUi.ShowMessageBox("Proof test report has not been saved\n\nAre you sure you want to leave the page?", string.Empty,
                MessageBoxButton.YesNoCancel)) == MessageBoxResult.Yes)
                {
                    navigateToLandingScreen = true;
                }


            }

            // Restores the landing screen and its button captions, which the click handlers use as
            // their state. It also clears isReportSaved, so leaving a later unsaved report will
            // ask again.
            if (navigateToLandingScreen)
            {
                canvasProofTestConfig.Visibility = Visibility.Visible;
                btnSave.Content = "Save";
                btnSave.IsEnabled = true;
                btnRefresh.Content = "Refresh";                
                canvasProofTestReport.Visibility = Visibility.Hidden;
                isReportSaved = false;
            }

        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Chooses the action from the button's current caption. Any caption other than "Refresh"
        /// or "Back" does nothing. Exceptions are passed to HandleException with false instead of
        /// being thrown.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (btnRefresh.Content.ToString())
                {                   

                    case "Refresh":
                        // Blocks the refresh until the initial device read has finished. After
                        // that, only the device test duration is read again.
                        if (!IsPageReadComplete())
                        {
                            _frame.FrameUi.ShowMessageBox("Reading Device configuration, please wait...", string.Empty, MessageBoxButton.OK,MessageBoxImage.Asterisk);
                            return;
                        }

                        Read(deviceTestDuration, txtParameterValue_deviceTestDuration_proofTest, AttributeType.INPUT);
                        break;
                    case "Back":
                        GoBackToLandingScreen();
                        break;                   
                   

                }
            }
            catch (Exception exc)
            {
                // Handling the exception so that user does not see any disturbance
                HandleException("btnRefresh_Click", exc, false);
            }
        }

        
        /// <summary>
        /// Trims the caption before comparing it, so padded text such as "Save Report " still
        /// matches. "Save" checks that reading is complete and that write protection is off, then
        /// cancels pending reads and sets writeID. "Save Report" writes the report.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (btnSave.Content.ToString().Trim())
                {                   
                    
                    case "Save":
                        if (!IsPageReadComplete())
                        {
                            _frame.FrameUi.ShowMessageBox("Reading Device configuration, please wait...", string.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }

                        //check whether write protect is enabled, if so return.
                        if (IsWriteProtectEnabled())
                        {
                            return;
                        }

                        // Stops outstanding reads before writeID is changed, which starts the
                        // report screen.
                        CancelAllRead();

                       
                        //Change the control to create Proof Test Report screen
                        writeID.Text = "0";
                        break;
                    
                    case "Save Report":
                        SaveProofTestReport();
                        break;


                }
            }
            catch (Exception exc)
            {
                // Handling the exception so that user does not see any disturbance
                HandleException("btnSave_Click", exc, false);
            }
        }

        #endregion  
      
        #region Private Implementations
        /// <summary>
        /// Checks the first five entries of imgParameterEditMap. If any image source path contains
        /// "invalid value.ico", the page counts as still reading and the method returns false at
        /// the first match.
        /// </summary>
        private bool IsPageReadComplete()
        {
            bool retValue = true;
            for (int index = 0; index <= 4; index++)
            {               
                if (imgParameterEditMap[index].Source.ToString().Contains(@"invalid value.ico"))
                {
                    retValue = false;
                    break;
                }
            }

            return retValue;
        }
        /// <summary>
        /// Returns false if any of the first five edit-map icons is visible, which marks a
        /// parameter still waiting to be saved.
        /// </summary>
        private bool IsPageSaveComplete()
        {
            bool retValue = true;
            for (int index = 0; index <= 4; index++)
            {
                if (imgParameterEditMap[index].Visibility == Visibility.Visible)
                {
                    retValue = false;
                    break;
                }
            }

            return retValue;
        }
        #endregion

        /// <summary>
        /// Sets Arial on the predefined Normal style. MigraDoc styles built on Normal take their
        /// font from it unless they set their own. The heading and BodyText styles below are
        /// fetched without being changed.
        /// </summary>
        private static void DefineStyles(Document document)
        {
            // Get the predefined style Normal.
            MigraDocCore.DocumentObjectModel.Style style = document.Styles["Normal"];
            style.Font.Name = "Arial";

            // Get the predefined style Heading1.
            style = document.Styles["Heading1"];

            // Get the predefined style Heading2.
            style = document.Styles["Heading2"];

            // Get the predefined style Heading3.
            style = document.Styles["Heading3"];

            // Get the predefined style BodyText.
            style = document.Styles["BodyText"];
        }
    }
}
