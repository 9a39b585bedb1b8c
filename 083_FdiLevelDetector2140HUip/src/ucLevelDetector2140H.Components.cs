/*
 * Builds in code the visual tree of a device user control under one root Canvas. The tree stacks
 * four canvases in drawing order: a group of hidden boxes holding device values, a proof-test
 * panel with its configuration and report sections, an action prompt, and a method-execution
 * dialog. InitializeComponent creates each control, adds it to its parent and attaches its
 * handlers straight away. It then uses reflection to set each internal FrameworkElement field's
 * Name to the field name. Many boxes share one handler, so those handlers must tell their senders
 * apart by Name. No sizes or positions are set in this part.
 */
using System.Windows;
using System.Windows.Controls;
using Fdi.Dtm.Ui;
using PdfSharpCore.Fonts;

namespace Fdi.LevelDetector2140HUip
{
    [UIPActivationClassAttribute]
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
        #region Operations
        #endregion

        #region Parameters

        /// <summary>
        /// Root of the visual tree and the control's only Content. Everything else hangs beneath
        /// it, so it is null until InitializeComponent has run.
        /// </summary>
        internal Canvas userInterface;
        /// <summary>
        /// Holder for the device-variable boxes. It is the first child of userInterface, so with
        /// equal ZIndex it is drawn beneath every later canvas.
        /// </summary>
        internal Canvas hiddenVariablesGroup;
        /// <summary>
        /// The naming loop keeps only internal fields, so renaming any field here renames its
        /// control, and a field made private or public is left unnamed.
        /// </summary>
        internal Label stsException;
        /// <summary>
        /// No handler is attached, so changes to its text run no code from this part.
        /// </summary>
        internal TextBox uip_guid;
        /// <summary>
        /// A holder with no handler; the report's txtParameterValue_write_protect_VAR_PTR is a
        /// separate box that nothing here binds to it.
        /// </summary>
        internal TextBox write_protect;
        /// <summary>
        /// The TextChanged handler is attached right after construction. Any later Text assignment,
        /// including the first load, runs modelTypeAndTemp_TextChanged.
        /// </summary>
        internal TextBox modelTypeAndTemp;
        /// <summary>
        /// Has its own universal_revision_TextChanged handler, attached right after creation in the
        /// same way as modelTypeAndTemp.
        /// </summary>
        internal TextBox universal_revision;
        /// <summary>
        /// From polling_address through longTag no box gets a handler.
        /// </summary>
        internal TextBox polling_address;
        internal TextBox model_number_1;
        internal TextBox final_assembly_number;
        internal TextBox date;
        internal TextBox descriptor;
        internal TextBox message;
        internal TextBox transmitter_revision;
        internal TextBox hardware_revision;
        internal TextBox sensOpMode;
        internal TextBox mediaDensitySel;
        internal TextBox tag;
        internal TextBox longTag;
        /// <summary>
        /// All four variable-code boxes share variable_code_TextChanged, which has to tell them
        /// apart by sender.
        /// </summary>
        internal TextBox primary_variable_code;
        internal TextBox secondary_variable_code;
        internal TextBox tertiary_variable_code;
        internal TextBox quaternary_variable_code;
        /// <summary>
        /// These assign boxes have no handler here; changes to them take effect only through code
        /// that reads them.
        /// </summary>
        internal TextBox primary_variable_assign;
        internal TextBox secondary_variable_assign;
        internal TextBox tertiary_variable_assign;
        internal TextBox quaternary_variable_assign;
        /// <summary>
        /// The high and low alarm and saturation levels share alarm_level_TextChanged. A change to
        /// any one of the four runs the same handler.
        /// </summary>
        internal TextBox high_alarm_level;
        internal TextBox low_alarm_level;
        internal TextBox high_saturation_level;
        internal TextBox low_saturation_level;
        /// <summary>
        /// Sits with the alarm and saturation levels but is not wired to alarm_level_TextChanged.
        /// </summary>
        internal TextBox alarm_saturation_type_local;
        /// <summary>
        /// sensorState_dv_TextChanged fires on every change of this box.
        /// </summary>
        internal TextBox sensorState_dv;
        /// <summary>
        /// The range value, limit and units boxes carry no handler.
        /// </summary>
        internal TextBox upperRange_value;
        internal TextBox lowerRange_value;
        internal TextBox rangeUnits;
        internal TextBox currOutOpMode;
        /// <summary>
        /// currOutMode has its own handler, but currOutOpMode does not.
        /// </summary>
        internal TextBox currOutMode;
        /// <summary>
        /// Between loop_alarm_code and reportTimeStamp, scaled_units_string_long is the only box
        /// given a handler.
        /// </summary>
        internal TextBox loop_alarm_code;
        internal TextBox sensOutDelay;
        internal TextBox sensFaultDelay;
        internal TextBox deviceTestDuration;
        internal TextBox dryForkFreq;
        internal TextBox externalButtonsAssignment;
        internal TextBox localKeysControl;
        internal TextBox loiPasswordProtection;
        internal TextBox upgradeOptions;
        internal TextBox customOffCurr;
        internal TextBox customOnCurr;
        internal TextBox scaled_point_x_1;
        internal TextBox scaled_point_x_2;
        internal TextBox scaled_point_y_1;
        internal TextBox scaled_point_y_2;
        /// <summary>
        /// Its handler is scaled_units_string_long_TextChanged; the four scaled-point boxes beside
        /// it have none.
        /// </summary>
        internal TextBox scaled_units_string_long;
        internal TextBox outputSensFreq_alert_hi_level;
        internal TextBox outputSensFreq_alert_low_level;
        internal TextBox outputSensFreq_alert_mode;
        internal TextBox scaledVariableValue_alert_hi_level;
        internal TextBox scaledVariableValue_alert_low_level;
        internal TextBox scaledVariableValue_alert_mode;
        internal TextBox reportTimeStamp;
        /// <summary>
        /// writeID_TextChanged runs whenever this text changes.
        /// </summary>
        internal TextBox writeID;
        /// <summary>
        /// These four ComboBoxes get no handlers in InitializeComponent.
        /// </summary>
        internal ComboBox cmbParameterIndex_pv;
        internal ComboBox cmbParameterIndex_sv;
        internal ComboBox cmbParameterIndex_tv;
        internal ComboBox cmbParameterIndex_qv;
        /// <summary>
        /// execCommandNumber_TextChanged fires on every text change, including one made from code.
        /// </summary>
        internal TextBox execCommandNumber;

        #region Local Access
        #endregion

        #region Remote Access
        #endregion

        #endregion

        #region Components

        /// <summary>
        /// Builds the whole UI in code rather than from markup. Child order inside each Canvas sets
        /// drawing order when ZIndex is equal: later children draw on top. Loaded is hooked before
        /// any control exists. Each handler is attached right after its control is created, so
        /// every later Text assignment raises it.
        /// </summary>
        private void InitializeComponent()
        {
            Loaded += ucLevelDetector2140H_Loaded;

            Content = userInterface = new Canvas();

            userInterface.Children.Add(hiddenVariablesGroup = new Canvas());
            hiddenVariablesGroup.Children.Add(stsException = new Label());
            hiddenVariablesGroup.Children.Add(uip_guid = new TextBox());
            hiddenVariablesGroup.Children.Add(write_protect = new TextBox());
            hiddenVariablesGroup.Children.Add(modelTypeAndTemp = new TextBox());
            modelTypeAndTemp.TextChanged += modelTypeAndTemp_TextChanged;
            hiddenVariablesGroup.Children.Add(universal_revision = new TextBox());
            universal_revision.TextChanged += universal_revision_TextChanged;
            hiddenVariablesGroup.Children.Add(polling_address = new TextBox());
            hiddenVariablesGroup.Children.Add(model_number_1 = new TextBox());
            hiddenVariablesGroup.Children.Add(final_assembly_number = new TextBox());
            hiddenVariablesGroup.Children.Add(date = new TextBox());
            hiddenVariablesGroup.Children.Add(descriptor = new TextBox());
            hiddenVariablesGroup.Children.Add(message = new TextBox());
            hiddenVariablesGroup.Children.Add(transmitter_revision = new TextBox());
            hiddenVariablesGroup.Children.Add(hardware_revision = new TextBox());
            hiddenVariablesGroup.Children.Add(sensOpMode = new TextBox());
            hiddenVariablesGroup.Children.Add(mediaDensitySel = new TextBox());
            hiddenVariablesGroup.Children.Add(tag = new TextBox());
            hiddenVariablesGroup.Children.Add(longTag = new TextBox());
            hiddenVariablesGroup.Children.Add(primary_variable_code = new TextBox());
            primary_variable_code.TextChanged += variable_code_TextChanged;
            hiddenVariablesGroup.Children.Add(secondary_variable_code = new TextBox());
            secondary_variable_code.TextChanged += variable_code_TextChanged;
            hiddenVariablesGroup.Children.Add(tertiary_variable_code = new TextBox());
            tertiary_variable_code.TextChanged += variable_code_TextChanged;
            hiddenVariablesGroup.Children.Add(quaternary_variable_code = new TextBox());
            quaternary_variable_code.TextChanged += variable_code_TextChanged;
            hiddenVariablesGroup.Children.Add(primary_variable_assign = new TextBox());
            hiddenVariablesGroup.Children.Add(secondary_variable_assign = new TextBox());
            hiddenVariablesGroup.Children.Add(tertiary_variable_assign = new TextBox());
            hiddenVariablesGroup.Children.Add(quaternary_variable_assign = new TextBox());
            hiddenVariablesGroup.Children.Add(high_alarm_level = new TextBox());
            high_alarm_level.TextChanged += alarm_level_TextChanged;
            hiddenVariablesGroup.Children.Add(low_alarm_level = new TextBox());
            low_alarm_level.TextChanged += alarm_level_TextChanged;
            hiddenVariablesGroup.Children.Add(high_saturation_level = new TextBox());
            high_saturation_level.TextChanged += alarm_level_TextChanged;
            hiddenVariablesGroup.Children.Add(low_saturation_level = new TextBox());
            low_saturation_level.TextChanged += alarm_level_TextChanged;
            hiddenVariablesGroup.Children.Add(alarm_saturation_type_local = new TextBox());
            hiddenVariablesGroup.Children.Add(sensorState_dv = new TextBox());
            sensorState_dv.TextChanged += sensorState_dv_TextChanged;
            hiddenVariablesGroup.Children.Add(upperRange_value = new TextBox());
            hiddenVariablesGroup.Children.Add(lowerRange_value = new TextBox());
            hiddenVariablesGroup.Children.Add(rangeUnits = new TextBox());
            hiddenVariablesGroup.Children.Add(currOutOpMode = new TextBox());
            hiddenVariablesGroup.Children.Add(currOutMode = new TextBox());
            currOutMode.TextChanged += currOutMode_TextChanged;
            hiddenVariablesGroup.Children.Add(loop_alarm_code = new TextBox());
            hiddenVariablesGroup.Children.Add(sensOutDelay = new TextBox());
            hiddenVariablesGroup.Children.Add(sensFaultDelay = new TextBox());
            hiddenVariablesGroup.Children.Add(deviceTestDuration = new TextBox());
            hiddenVariablesGroup.Children.Add(dryForkFreq = new TextBox());
            hiddenVariablesGroup.Children.Add(externalButtonsAssignment = new TextBox());
            hiddenVariablesGroup.Children.Add(localKeysControl = new TextBox());
            hiddenVariablesGroup.Children.Add(loiPasswordProtection = new TextBox());
            hiddenVariablesGroup.Children.Add(upgradeOptions = new TextBox());
            hiddenVariablesGroup.Children.Add(customOffCurr = new TextBox());
            hiddenVariablesGroup.Children.Add(customOnCurr = new TextBox());
            hiddenVariablesGroup.Children.Add(scaled_point_x_1 = new TextBox());
            hiddenVariablesGroup.Children.Add(scaled_point_x_2 = new TextBox());
            hiddenVariablesGroup.Children.Add(scaled_point_y_1 = new TextBox());
            hiddenVariablesGroup.Children.Add(scaled_point_y_2 = new TextBox());
            hiddenVariablesGroup.Children.Add(scaled_units_string_long = new TextBox());
            scaled_units_string_long.TextChanged += scaled_units_string_long_TextChanged;
            hiddenVariablesGroup.Children.Add(outputSensFreq_alert_hi_level = new TextBox());
            hiddenVariablesGroup.Children.Add(outputSensFreq_alert_low_level = new TextBox());
            hiddenVariablesGroup.Children.Add(outputSensFreq_alert_mode = new TextBox());
            hiddenVariablesGroup.Children.Add(scaledVariableValue_alert_hi_level = new TextBox());
            hiddenVariablesGroup.Children.Add(scaledVariableValue_alert_low_level = new TextBox());
            hiddenVariablesGroup.Children.Add(scaledVariableValue_alert_mode = new TextBox());
            hiddenVariablesGroup.Children.Add(reportTimeStamp = new TextBox());
            hiddenVariablesGroup.Children.Add(writeID = new TextBox());
            writeID.TextChanged += writeID_TextChanged;
            hiddenVariablesGroup.Children.Add(cmbParameterIndex_pv = new ComboBox());
            hiddenVariablesGroup.Children.Add(cmbParameterIndex_sv = new ComboBox());
            hiddenVariablesGroup.Children.Add(cmbParameterIndex_tv = new ComboBox());
            hiddenVariablesGroup.Children.Add(cmbParameterIndex_qv = new ComboBox());
            hiddenVariablesGroup.Children.Add(execCommandNumber = new TextBox());
            execCommandNumber.TextChanged += execCommandNumber_TextChanged;

            userInterface.Children.Add(canvasProofTest = new Canvas());
            canvasProofTest.Children.Add(lblProcessingProofTestReport = new Label());

            canvasProofTest.Children.Add(canvasProofTestConfig = new Canvas());
            canvasProofTestConfig.Children.Add(lblParameterName_deviceTestDuration_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_deviceTestDuration_proofTest = new Image());
            canvasProofTestConfig.Children.Add(txtParameterValue_deviceTestDuration_proofTest = new TextBox());
            txtParameterValue_deviceTestDuration_proofTest.PreviewTextInput += txtParameterValue_UInt_PreviewTextInput;
            txtParameterValue_deviceTestDuration_proofTest.PreviewKeyDown += txtParameterValue_PreviewKeyDown;
            canvasProofTestConfig.Children.Add(lblParameterUnit_deviceTestDuration_proofTest = new Label());
            canvasProofTestConfig.Children.Add(partial_proof_test_method = new Button { Content = "Proof Test" });
            partial_proof_test_method.Click += ExecuteMethod_partial_proof_test_method;
            canvasProofTestConfig.Children.Add(lbl_partial_proof_test_method = new Label());
            canvasProofTestConfig.Children.Add(lblParameterName_loopCurrent_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_loopCurrent_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_loopCurrent_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgProofTestOutputState = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestOutputStateLowAlarm = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestOutputStateOFF = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestOutputStateON = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestOutputStateHighAlarm = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputState = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateLowAlarm = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateOFF = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateON = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateHighAlarm = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateLowSaturation = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateRamping = new Image());
            canvasProofTestConfig.Children.Add(imgProofTestNonOutputStateHighSaturation = new Image());
            canvasProofTestConfig.Children.Add(imgParameterName_high_alarm_level_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_high_alarm_level_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_high_saturation_level_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_high_saturation_level_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_customOnCurr_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_customOnCurr_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_customOffCurr_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_customOffCurr_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_low_saturation_level_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_low_saturation_level_proofTest = new Label());
            canvasProofTestConfig.Children.Add(imgParameterName_low_alarm_level_proofTest = new Image());
            canvasProofTestConfig.Children.Add(lblParameterValue_low_alarm_level_proofTest = new Label());

            canvasProofTest.Children.Add(canvasProofTestReport = new Canvas());
            canvasProofTestReport.Children.Add(lblProofTestReportTitleValue = new Label());
            canvasProofTestReport.Children.Add(lblProofTestReport = new Label { Content = "Proof Test Report" });
            canvasProofTestReport.Children.Add(canvasProofTestReportDetails = new Canvas());

            canvasProofTestReportDetails.Children.Add(canvasProofTestReportDeviceInformation = new Canvas());
            canvasProofTestReportDeviceInformation.Children.Add(lblProofTestReportDeviceInformation = new Label { Content = "Device Information" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_DeviceTag_PTR = new Label { Content = "Device tag" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_DeviceTag_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_modelTypeAndTemp_PTR = new Label { Content = "Model" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_modelTypeAndTemp_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_final_assembly_number_PTR = new Label { Content = "Final assembly number" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_final_assembly_number_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_date_PTR = new Label { Content = "Date" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_date_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_descriptor_PTR = new Label { Content = "Descriptor" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_descriptor_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_message_PTR = new Label { Content = "Message" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_message_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_hardware_revision_PTR = new Label { Content = "Hardware revision" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_hardware_revision_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_transmitter_revision_PTR = new Label { Content = "Transmitter revision" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_transmitter_revision_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_universal_revision_PTR = new Label { Content = "Universal revision" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_universal_revision_PTR = new Label());
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterName_uip_revision_PTR = new Label { Content = "UIP revision" });
            canvasProofTestReportDeviceInformation.Children.Add(lblParameterValue_uip_revision_PTR = new Label());

            canvasProofTestReportDetails.Children.Add(canvasProofTestReportDeviceStatus = new Canvas());
            canvasProofTestReportDeviceStatus.Children.Add(lblProofTestReportDeviceStatus = new Label { Content = "Device Status" });
            canvasProofTestReportDeviceStatus.Children.Add(canvasProofTestReportDeviceStatusApplication = new Canvas());
            canvasProofTestReportDeviceStatusApplication.Children.Add(lblParameterName_currOutOpMode_PTR = new Label { Content = "Current output operation mode" });
            canvasProofTestReportDeviceStatusApplication.Children.Add(lblParameterValue_currOutOpMode_PTR = new Label());
            canvasProofTestReportDeviceStatus.Children.Add(canvasProofTestReportDeviceStatusOther = new Canvas());
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterName_sensorState_PTR = new Label { Content = "Sensor state" });
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterValue_sensorState_PTR = new Label());
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterName_sensorStatus_PTR = new Label { Content = "Sensor status" });
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterValue_sensorStatus_PTR = new Label());
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterName_polling_address_PTR = new Label { Content = "Polling address" });
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterValue_polling_address_PTR = new Label());
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterName_loopCurrent_PTR = new Label { Content = "Loop current" });
            canvasProofTestReportDeviceStatusOther.Children.Add(lblParameterValue_loopCurrent_PTR = new Label());

            canvasProofTestReportDetails.Children.Add(canvasProofTestReportVerificationResults = new Canvas());
            canvasProofTestReportVerificationResults.Children.Add(lblProofTestReportVerificationResults = new Label { Content = "Verification Results" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterName_deviceVerification_PTR = new Label { Content = "Device verification" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterValue_deviceVerification_PTR = new Label { Content = "Partial proof test" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterName_dateTime_PTR = new Label { Content = "Date and time" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterValue_dateTime_PTR = new Label());
            canvasProofTestReportVerificationResults.Children.Add(lblParameterName_overall_results_PTR = new Label { Content = "Overall results" });
            canvasProofTestReportVerificationResults.Children.Add(chkParameterValue_passed_PTR = new CheckBox { Content = "Passed" });
            canvasProofTestReportVerificationResults.Children.Add(chkParameterValue_failed_PTR = new CheckBox { Content = "Failed" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterName_performedBy_PTR = new Label { Content = "*Performed by" });
            canvasProofTestReportVerificationResults.Children.Add(txtParameterValue_performedBy_PTR = new TextBox());
            txtParameterValue_performedBy_PTR.PreviewKeyDown += txtParameterValue_performedBy_PTR_PreviewKeyDown;
            canvasProofTestReportVerificationResults.Children.Add(lblParameterSign_performedBy_PTR = new Label { Content = "Signature" });
            canvasProofTestReportVerificationResults.Children.Add(lblParameterName_note_PTR = new Label { Content = "Note" });
            canvasProofTestReportVerificationResults.Children.Add(txtParameterValue_note_PTR = new TextBox());

            canvasProofTestReportDetails.Children.Add(canvasProofTestReportProofTestSequence = new Canvas());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReportProofTestSequence = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(imgProofTestOutputStateReport = new Image());
            canvasProofTestReportProofTestSequence.Children.Add(imgProofTestNonOutputStateReport = new Image());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_deviceTestDuration = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_high_alarm_level = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_high_saturation_level = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_customOnCurr = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_customOffCurr = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_low_saturation_level = new Label());
            canvasProofTestReportProofTestSequence.Children.Add(lblProofTestReport_low_alarm_level = new Label());

            canvasProofTestReportDetails.Children.Add(canvasProofTestReportDeviceConfiguration = new Canvas());
            canvasProofTestReportDeviceConfiguration.Children.Add(lblVariables_VAR_PTR = new Label { Content = "Device Configuration" });

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportDeviceConfigurationApplication = new Canvas());
            canvasProofTestReportDeviceConfigurationApplication.Children.Add(lblParameterName_currOutOpMode_VAR_PTR = new Label { Content = "Current output operation mode" });
            canvasProofTestReportDeviceConfigurationApplication.Children.Add(txtParameterValue_currOutOpMode_VAR_PTR = new TextBox());
            txtParameterValue_currOutOpMode_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportDeviceConfigurationOther = new Canvas());
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_sensOpMode_VAR_PTR = new Label { Content = "Sensor operation mode" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(txtParameterValue_sensOpMode_VAR_PTR = new TextBox());
            txtParameterValue_sensOpMode_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_mediaDensitySel_VAR_PTR = new Label { Content = "Media density" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(txtParameterValue_mediaDensitySel_VAR_PTR = new TextBox());
            txtParameterValue_mediaDensitySel_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_sensOutDelay_VAR_PTR = new Label { Content = "Sensor output delay" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(txtParameterValue_sensOutDelay_VAR_PTR = new TextBox());
            txtParameterValue_sensOutDelay_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_sensFaultDelay_VAR_PTR = new Label { Content = "Sensor fault delay" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(txtParameterValue_sensFaultDelay_VAR_PTR = new TextBox());
            txtParameterValue_sensFaultDelay_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_deviceTestDuration_PTR = new Label { Content = "Device test duration" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterValue_deviceTestDuration_PTR = new Label());
            canvasProofTestReportDeviceConfigurationOther.Children.Add(lblParameterName_dryForkFreq_VAR_PTR = new Label { Content = "Dry fork frequency" });
            canvasProofTestReportDeviceConfigurationOther.Children.Add(txtParameterValue_dryForkFreq_VAR_PTR = new TextBox());
            txtParameterValue_dryForkFreq_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportDeviceConfigurationCurrentOutputMode = new Canvas());
            canvasProofTestReportDeviceConfigurationCurrentOutputMode.Children.Add(lblParameterName_currOutMode_VAR_PTR = new Label { Content = "Current output mode" });
            canvasProofTestReportDeviceConfigurationCurrentOutputMode.Children.Add(txtParameterValue_currOutMode_VAR_PTR = new TextBox());
            txtParameterValue_currOutMode_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportCustom = new Canvas());
            canvasProofTestReportCustom.Children.Add(lblParameterName_customOffCurr_VAR_PTR = new Label { Content = "Custom off current" });
            canvasProofTestReportCustom.Children.Add(txtParameterValue_customOffCurr_VAR_PTR = new TextBox());
            txtParameterValue_customOffCurr_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportCustom.Children.Add(lblParameterName_customOnCurr_VAR_PTR = new Label { Content = "Custom on current" });
            canvasProofTestReportCustom.Children.Add(txtParameterValue_customOnCurr_VAR_PTR = new TextBox());
            txtParameterValue_customOnCurr_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportDeviceConfigurationRangeLimits = new Canvas());
            canvasProofTestReportDeviceConfigurationRangeLimits.Children.Add(lblParameterName_upperRange_value_VAR_PTR = new Label { Content = "Upper range value" });
            canvasProofTestReportDeviceConfigurationRangeLimits.Children.Add(txtParameterValue_upperRange_value_VAR_PTR = new TextBox());
            txtParameterValue_upperRange_value_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportDeviceConfigurationRangeLimits.Children.Add(lblParameterName_lowerRange_value_VAR_PTR = new Label { Content = "Lower range value" });
            canvasProofTestReportDeviceConfigurationRangeLimits.Children.Add(txtParameterValue_lowerRange_value_VAR_PTR = new TextBox());
            txtParameterValue_lowerRange_value_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportSecurity = new Canvas());
            canvasProofTestReportSecurity.Children.Add(lblParameterName_alarm_type_VAR_PTR = new Label { Content = "Alarm and saturation type" });
            canvasProofTestReportSecurity.Children.Add(txtParameterValue_alarm_saturation_type_local_VAR_PTR = new TextBox());
            txtParameterValue_alarm_saturation_type_local_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurity.Children.Add(lblParameterName_loop_alarm_code_VAR_PTR = new Label { Content = "Loop alarm code" });
            canvasProofTestReportSecurity.Children.Add(txtParameterValue_loop_alarm_code_VAR_PTR = new TextBox());
            txtParameterValue_loop_alarm_code_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurity.Children.Add(lblParameterName_high_alarm_level_VAR_PTR = new Label { Content = "High alarm level" });
            canvasProofTestReportSecurity.Children.Add(txtParameterValue_high_alarm_level_VAR_PTR = new TextBox());
            txtParameterValue_high_alarm_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurity.Children.Add(lblParameterName_low_alarm_level_VAR_PTR = new Label { Content = "Low alarm level" });
            canvasProofTestReportSecurity.Children.Add(txtParameterValue_low_alarm_level_VAR_PTR = new TextBox());
            txtParameterValue_low_alarm_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportSecuritySaturation = new Canvas());
            canvasProofTestReportSecuritySaturation.Children.Add(lblParameterName_high_saturation_level_VAR_PTR = new Label { Content = "High saturation level" });
            canvasProofTestReportSecuritySaturation.Children.Add(txtParameterValue_high_saturation_level_VAR_PTR = new TextBox());
            txtParameterValue_high_saturation_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecuritySaturation.Children.Add(lblParameterName_low_saturation_level_VAR_PTR = new Label { Content = "Low saturation level" });
            canvasProofTestReportSecuritySaturation.Children.Add(txtParameterValue_low_saturation_level_VAR_PTR = new TextBox());
            txtParameterValue_low_saturation_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportSecurityOther = new Canvas());
            canvasProofTestReportSecurityOther.Children.Add(lblParameterName_security_all_VAR_PTR = new Label { Content = "Security" });
            canvasProofTestReportSecurityOther.Children.Add(lblParameterName_write_protect_VAR_PTR = new Label { Content = "Write protect" });
            canvasProofTestReportSecurityOther.Children.Add(txtParameterValue_write_protect_VAR_PTR = new TextBox());
            txtParameterValue_write_protect_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurityOther.Children.Add(lblParameterName_externalButtonsAssignment_VAR_PTR = new Label { Content = "External buttons assignment" });
            canvasProofTestReportSecurityOther.Children.Add(txtParameterValue_externalButtonsAssignment_VAR_PTR = new TextBox());
            txtParameterValue_externalButtonsAssignment_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurityOther.Children.Add(lblParameterName_localKeysControl_VAR_PTR = new Label { Content = "Local keys control" });
            canvasProofTestReportSecurityOther.Children.Add(txtParameterValue_localKeysControl_VAR_PTR = new TextBox());
            txtParameterValue_localKeysControl_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSecurityOther.Children.Add(lblParameterName_loiPasswordProtection_VAR_PTR = new Label { Content = "LOI password protection" });
            canvasProofTestReportSecurityOther.Children.Add(txtParameterValue_loiPasswordProtection_VAR_PTR = new TextBox());
            txtParameterValue_loiPasswordProtection_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportMappedVariables = new Canvas());
            canvasProofTestReportMappedVariables.Children.Add(lblParameterName_mapped_variables_all_VAR_PTR = new Label { Content = "Mapped Variables" });
            canvasProofTestReportMappedVariables.Children.Add(lblParameterName_pv_VAR_PTR = new Label { Content = "PV is" });
            canvasProofTestReportMappedVariables.Children.Add(txtParameterAssign_pv_VAR_PTR = new TextBox());
            txtParameterAssign_pv_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportMappedVariables.Children.Add(lblParameterName_sv_VAR_PTR = new Label { Content = "SV is" });
            canvasProofTestReportMappedVariables.Children.Add(txtParameterAssign_sv_VAR_PTR = new TextBox());
            txtParameterAssign_sv_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportMappedVariables.Children.Add(lblParameterName_tv_VAR_PTR = new Label { Content = "TV is" });
            canvasProofTestReportMappedVariables.Children.Add(txtParameterAssign_tv_VAR_PTR = new TextBox());
            txtParameterAssign_tv_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportMappedVariables.Children.Add(lblParameterName_qv_VAR_PTR = new Label { Content = "QV is" });
            canvasProofTestReportMappedVariables.Children.Add(txtParameterAssign_qv_VAR_PTR = new TextBox());
            txtParameterAssign_qv_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportScaledVariable = new Canvas());
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_variable_all_VAR_PTR = new Label { Content = "Scaled Variable" });
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_point_x_1_VAR_PTR = new Label { Content = "Scaled point X1" });
            canvasProofTestReportScaledVariable.Children.Add(txtParameterValue_scaled_point_x_1_VAR_PTR = new TextBox());
            txtParameterValue_scaled_point_x_1_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_point_x_2_VAR_PTR = new Label { Content = "Scaled point X2" });
            canvasProofTestReportScaledVariable.Children.Add(txtParameterValue_scaled_point_x_2_VAR_PTR = new TextBox());
            txtParameterValue_scaled_point_x_2_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_point_y_1_VAR_PTR = new Label { Content = "Scaled point Y1" });
            canvasProofTestReportScaledVariable.Children.Add(txtParameterValue_scaled_point_y_1_VAR_PTR = new TextBox());
            txtParameterValue_scaled_point_y_1_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_point_y_2_VAR_PTR = new Label { Content = "Scaled point Y2" });
            canvasProofTestReportScaledVariable.Children.Add(txtParameterValue_scaled_point_y_2_VAR_PTR = new TextBox());
            txtParameterValue_scaled_point_y_2_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportScaledVariable.Children.Add(lblParameterName_scaled_units_string_long_VAR_PTR = new Label { Content = "Scaled units" });
            canvasProofTestReportScaledVariable.Children.Add(txtParameterValue_scaled_units_string_long_VAR_PTR = new TextBox());
            txtParameterValue_scaled_units_string_long_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportAlerts = new Canvas());
            canvasProofTestReportAlerts.Children.Add(lblParameterName_alerts_all_VAR_PTR = new Label { Content = "Alerts" });
            canvasProofTestReportAlerts.Children.Add(lblParameterName_outputSensFreq_alert_hi_level_VAR_PTR = new Label { Content = "Sensor frequency alert high level" });
            canvasProofTestReportAlerts.Children.Add(txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR = new TextBox());
            txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportAlerts.Children.Add(lblParameterName_outputSensFreq_alert_low_level_VAR_PTR = new Label { Content = "Sensor frequency alert low level" });
            canvasProofTestReportAlerts.Children.Add(txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR = new TextBox());
            txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportAlerts.Children.Add(lblParameterName_outputSensFreq_alert_mode_VAR_PTR = new Label { Content = "Sensor frequency alert mode" });
            canvasProofTestReportAlerts.Children.Add(txtParameterValue_outputSensFreq_alert_mode_VAR_PTR = new TextBox());
            txtParameterValue_outputSensFreq_alert_mode_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReportDeviceConfiguration.Children.Add(canvasProofTestReportSVAlerts = new Canvas());
            canvasProofTestReportSVAlerts.Children.Add(lblParameterName_scaledVariableValue_alert_hi_level_VAR_PTR = new Label { Content = "Scaled variable alert high level" });
            canvasProofTestReportSVAlerts.Children.Add(txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR = new TextBox());
            txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSVAlerts.Children.Add(lblParameterName_scaledVariableValue_alert_low_level_VAR_PTR = new Label { Content = "Scaled variable alert low level" });
            canvasProofTestReportSVAlerts.Children.Add(txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR = new TextBox());
            txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR.TextChanged += txtParameterValue_TextChanged;
            canvasProofTestReportSVAlerts.Children.Add(lblParameterName_scaledVariableValue_alert_mode_VAR_PTR = new Label { Content = "Scaled variable alert mode" });
            canvasProofTestReportSVAlerts.Children.Add(txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR = new TextBox());
            txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR.TextChanged += txtParameterValue_TextChanged;

            canvasProofTestReport.Children.Add(lblParameterName_mandatory_field_note_PTR = new Label());

            canvasProofTest.Children.Add(btnRefresh = new Button { Content = "Refresh" });
            btnRefresh.Click += btnRefresh_Click;
            canvasProofTest.Children.Add(btnSave = new Button { Content = "Save" });
            btnSave.Click += btnSave_Click;
            canvasProofTest.Children.Add(imgVelledex = new Image());

            userInterface.Children.Add(canvasActionPrompt = new Canvas());
            canvasActionPrompt.Children.Add(lblActionPrompt = new Label());

            userInterface.Children.Add(canvasMethodExecution = new Canvas());
            canvasMethodExecution.Children.Add(lblHeaderExecutingMethod = new Label());
            canvasMethodExecution.Children.Add(lblPromptMessage = new Label());
            canvasMethodExecution.Children.Add(txtPromptMessage = new TextBlock());
            canvasMethodExecution.Children.Add(txtInputUIntExecutingMethod = new TextBox());
            txtInputUIntExecutingMethod.PreviewTextInput += txtParameterValue_UInt_PreviewTextInput;
            txtInputUIntExecutingMethod.PreviewKeyDown += txtParameterValue_PreviewKeyDown;
            canvasMethodExecution.Children.Add(txtInputFloatExecutingMethod = new TextBox());
            txtInputFloatExecutingMethod.PreviewKeyDown += txtParameterValue_PreviewKeyDown;
            canvasMethodExecution.Children.Add(txtInputStringExecutingMethod = new TextBox());
            txtInputStringExecutingMethod.PreviewTextInput += txtParameterValue_PreviewTextInput;
            txtInputStringExecutingMethod.PreviewKeyDown += txtParameterValue_PreviewKeyDown;
            canvasMethodExecution.Children.Add(cmbInputExecutingMethod = new ComboBox());
            canvasMethodExecution.Children.Add(btnMethodExecutionOk = new Button());
            btnMethodExecutionOk.Click += btnMethodExecutionOk_Click;
            canvasMethodExecution.Children.Add(btnMethodExecutionCancel = new Button());
            btnMethodExecutionCancel.Click += btnMethodExecutionCancel_Click;

            // Each control is named after its field, as x:Name names it: reads address "/ParameterSet/<name>"
            // and the handlers tell their senders apart by Name.
            foreach (var field in typeof(ucLevelDetector2140H).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
                if (field.IsAssembly && field.GetValue(this) is FrameworkElement element)
                    element.Name = field.Name;
        }

        #region Group_ProofTest

        /// <summary>
        /// Main proof-test area. It is added after hiddenVariablesGroup, so it draws above it.
        /// </summary>
        internal Canvas canvasProofTest;
        /// <summary>
        /// First child of canvasProofTest, so with equal ZIndex the configuration and report
        /// canvases added after it draw over it.
        /// </summary>
        internal Label lblProcessingProofTestReport;
        /// <summary>
        /// Holds the test-duration input, the proof-test button, loop current, the level readouts
        /// and the state images; it is added before canvasProofTestReport, so the report draws
        /// above it.
        /// </summary>
        internal Canvas canvasProofTestConfig;
        internal Label lblParameterName_deviceTestDuration_proofTest;
        internal Image imgParameterName_deviceTestDuration_proofTest;
        /// <summary>
        /// Accepts input through the UInt text filter plus the shared key handler, the same pair
        /// used by txtInputUIntExecutingMethod.
        /// </summary>
        internal TextBox txtParameterValue_deviceTestDuration_proofTest;
        internal Label lblParameterUnit_deviceTestDuration_proofTest;
        /// <summary>
        /// Click runs ExecuteMethod_partial_proof_test_method.
        /// </summary>
        internal Button partial_proof_test_method;
        /// <summary>
        /// Created with no content, right after the proof-test button.
        /// </summary>
        internal Label lbl_partial_proof_test_method;
        internal Label lblParameterName_loopCurrent_proofTest;
        internal Image imgParameterName_loopCurrent_proofTest;
        /// <summary>
        /// Loop current is shown as a Label, so the user cannot edit it.
        /// </summary>
        internal Label lblParameterValue_loopCurrent_proofTest;
        /// <summary>
        /// Each level from high alarm down to low alarm gets an Image and a value Label but, unlike
        /// loop current and test duration, no name Label.
        /// </summary>
        internal Image imgParameterName_high_alarm_level_proofTest;
        internal Label lblParameterValue_high_alarm_level_proofTest;
        internal Image imgParameterName_high_saturation_level_proofTest;
        internal Label lblParameterValue_high_saturation_level_proofTest;
        internal Image imgParameterName_customOnCurr_proofTest;
        internal Label lblParameterValue_customOnCurr_proofTest;
        internal Image imgParameterName_customOffCurr_proofTest;
        internal Label lblParameterValue_customOffCurr_proofTest;
        internal Image imgParameterName_low_saturation_level_proofTest;
        internal Label lblParameterValue_low_saturation_level_proofTest;
        internal Image imgParameterName_low_alarm_level_proofTest;
        internal Label lblParameterValue_low_alarm_level_proofTest;

        #region PTOutputs

        /// <summary>
        /// Output-state images: LowAlarm, OFF, ON and HighAlarm.
        /// </summary>
        internal Image imgProofTestOutputState;
        internal Image imgProofTestOutputStateLowAlarm;
        internal Image imgProofTestOutputStateOFF;
        internal Image imgProofTestOutputStateON;
        internal Image imgProofTestOutputStateHighAlarm;
        /// <summary>
        /// Non-output-state images: the same four as the output set plus LowSaturation, Ramping and
        /// HighSaturation.
        /// </summary>
        internal Image imgProofTestNonOutputState;
        internal Image imgProofTestNonOutputStateLowAlarm;
        internal Image imgProofTestNonOutputStateOFF;
        internal Image imgProofTestNonOutputStateON;
        internal Image imgProofTestNonOutputStateHighAlarm;
        internal Image imgProofTestNonOutputStateLowSaturation;
        internal Image imgProofTestNonOutputStateRamping;
        internal Image imgProofTestNonOutputStateHighSaturation;

        #endregion

        #region PTReport

        /// <summary>
        /// Report section, nested inside canvasProofTest next to canvasProofTestConfig.
        /// </summary>
        internal Canvas canvasProofTestReport;
        /// <summary>
        /// Created empty, while lblProofTestReport beside it gets fixed heading text.
        /// </summary>
        internal Label lblProofTestReportTitleValue;
        internal Label lblProofTestReport;
        /// <summary>
        /// Holds five section canvases in this drawing order: device information, device status,
        /// verification results, proof-test sequence and device configuration.
        /// </summary>
        internal Canvas canvasProofTestReportDetails;
        internal Canvas canvasProofTestReportDeviceInformation;
        internal Label lblProofTestReportDeviceInformation;
        internal Label lblParameterName_DeviceTag_PTR;
        /// <summary>
        /// Value Labels in the device information block start empty, while each name Label gets
        /// fixed text when it is created.
        /// </summary>
        internal Label lblParameterValue_DeviceTag_PTR;
        internal Label lblParameterName_modelTypeAndTemp_PTR;
        internal Label lblParameterValue_modelTypeAndTemp_PTR;
        internal Label lblParameterName_final_assembly_number_PTR;
        internal Label lblParameterValue_final_assembly_number_PTR;
        internal Label lblParameterName_date_PTR;
        internal Label lblParameterValue_date_PTR;
        internal Label lblParameterName_descriptor_PTR;
        internal Label lblParameterValue_descriptor_PTR;
        internal Label lblParameterName_message_PTR;
        internal Label lblParameterValue_message_PTR;
        internal Label lblParameterName_hardware_revision_PTR;
        internal Label lblParameterValue_hardware_revision_PTR;
        internal Label lblParameterName_transmitter_revision_PTR;
        internal Label lblParameterValue_transmitter_revision_PTR;
        internal Label lblParameterName_universal_revision_PTR;
        internal Label lblParameterValue_universal_revision_PTR;
        internal Label lblParameterName_uip_revision_PTR;
        internal Label lblParameterValue_uip_revision_PTR;
        /// <summary>
        /// Splits into an application canvas holding only the current output operation mode and an
        /// other canvas with sensor state, sensor status, polling address and loop current.
        /// </summary>
        internal Canvas canvasProofTestReportDeviceStatus;
        internal Label lblProofTestReportDeviceStatus;
        internal Canvas canvasProofTestReportDeviceStatusApplication;
        internal Label lblParameterName_currOutOpMode_PTR;
        internal Label lblParameterValue_currOutOpMode_PTR;
        internal Canvas canvasProofTestReportDeviceStatusOther;
        internal Label lblParameterName_sensorState_PTR;
        internal Label lblParameterValue_sensorState_PTR;
        internal Label lblParameterName_sensorStatus_PTR;
        internal Label lblParameterValue_sensorStatus_PTR;
        internal Label lblParameterName_polling_address_PTR;
        internal Label lblParameterValue_polling_address_PTR;
        internal Label lblParameterName_loopCurrent_PTR;
        internal Label lblParameterValue_loopCurrent_PTR;
        internal Canvas canvasProofTestReportVerificationResults;
        internal Label lblProofTestReportVerificationResults;
        internal Label lblParameterName_deviceVerification_PTR;
        /// <summary>
        /// Gets fixed text at creation, unlike the other value Labels in this section.
        /// </summary>
        internal Label lblParameterValue_deviceVerification_PTR;
        internal Label lblParameterName_dateTime_PTR;
        /// <summary>
        /// Starts empty.
        /// </summary>
        internal Label lblParameterValue_dateTime_PTR;
        internal Label lblParameterName_overall_results_PTR;
        /// <summary>
        /// Passed and Failed are two separate CheckBoxes with no handlers in this part; nothing
        /// here links their checked states.
        /// </summary>
        internal CheckBox chkParameterValue_passed_PTR;
        internal CheckBox chkParameterValue_failed_PTR;
        /// <summary>
        /// Its fixed text starts with an asterisk, the only such name label in the report.
        /// </summary>
        internal Label lblParameterName_performedBy_PTR;
        /// <summary>
        /// Has a dedicated PreviewKeyDown handler, separate from the shared
        /// txtParameterValue_PreviewKeyDown.
        /// </summary>
        internal TextBox txtParameterValue_performedBy_PTR;
        /// <summary>
        /// A Label only; no input control for a signature is created beside it.
        /// </summary>
        internal Label lblParameterSign_performedBy_PTR;
        internal Label lblParameterName_note_PTR;
        /// <summary>
        /// No handlers are attached to the note box here.
        /// </summary>
        internal TextBox txtParameterValue_note_PTR;
        /// <summary>
        /// Holds a heading, the two report state images and one Label per test value, with the
        /// levels in the same high-to-low order as the configuration canvas.
        /// </summary>
        internal Canvas canvasProofTestReportProofTestSequence;
        internal Label lblProofTestReportProofTestSequence;
        /// <summary>
        /// Report copies of the two state images, placed in the proof-test-sequence canvas.
        /// </summary>
        internal Image imgProofTestOutputStateReport;
        internal Image imgProofTestNonOutputStateReport;
        internal Label lblProofTestReport_deviceTestDuration;
        internal Label lblProofTestReport_high_alarm_level;
        internal Label lblProofTestReport_high_saturation_level;
        internal Label lblProofTestReport_customOnCurr;
        internal Label lblProofTestReport_customOffCurr;
        internal Label lblProofTestReport_low_saturation_level;
        internal Label lblProofTestReport_low_alarm_level;
        /// <summary>
        /// Last child of canvasProofTestReportDetails, so it draws above the other sections; it
        /// groups the editable VAR_PTR boxes into twelve sub-canvases.
        /// </summary>
        internal Canvas canvasProofTestReportDeviceConfiguration;
        /// <summary>
        /// Fixed heading text and the first child of the configuration canvas.
        /// </summary>
        internal Label lblVariables_VAR_PTR;
        internal Canvas canvasProofTestReportDeviceConfigurationApplication;
        internal Label lblParameterName_currOutOpMode_VAR_PTR;
        /// <summary>
        /// Every VAR_PTR TextBox, including the txtParameterAssign ones, shares
        /// txtParameterValue_TextChanged. That handler must work from the sender alone.
        /// </summary>
        internal TextBox txtParameterValue_currOutOpMode_VAR_PTR;
        internal Canvas canvasProofTestReportDeviceConfigurationOther;
        internal Label lblParameterName_sensOpMode_VAR_PTR;
        internal TextBox txtParameterValue_sensOpMode_VAR_PTR;
        internal Label lblParameterName_mediaDensitySel_VAR_PTR;
        internal TextBox txtParameterValue_mediaDensitySel_VAR_PTR;
        internal Label lblParameterName_sensOutDelay_VAR_PTR;
        internal TextBox txtParameterValue_sensOutDelay_VAR_PTR;
        internal Label lblParameterName_sensFaultDelay_VAR_PTR;
        internal TextBox txtParameterValue_sensFaultDelay_VAR_PTR;
        /// <summary>
        /// Unlike its neighbours it lacks the VAR_PTR suffix; its value is the Label below.
        /// </summary>
        internal Label lblParameterName_deviceTestDuration_PTR;
        /// <summary>
        /// A Label rather than a TextBox, so unlike its neighbours it gets no TextChanged handler.
        /// </summary>
        internal Label lblParameterValue_deviceTestDuration_PTR;
        internal Label lblParameterName_dryForkFreq_VAR_PTR;
        internal TextBox txtParameterValue_dryForkFreq_VAR_PTR;
        /// <summary>
        /// Holds only the current output mode; the operation mode sits in the application canvas.
        /// </summary>
        internal Canvas canvasProofTestReportDeviceConfigurationCurrentOutputMode;
        internal Label lblParameterName_currOutMode_VAR_PTR;
        internal TextBox txtParameterValue_currOutMode_VAR_PTR;
        /// <summary>
        /// Off current is added before on current, the order used in hiddenVariablesGroup and the
        /// reverse of the proof-test sections.
        /// </summary>
        internal Canvas canvasProofTestReportCustom;
        internal Label lblParameterName_customOffCurr_VAR_PTR;
        internal TextBox txtParameterValue_customOffCurr_VAR_PTR;
        internal Label lblParameterName_customOnCurr_VAR_PTR;
        internal TextBox txtParameterValue_customOnCurr_VAR_PTR;
        internal Canvas canvasProofTestReportDeviceConfigurationRangeLimits;
        internal Label lblParameterName_upperRange_value_VAR_PTR;
        internal TextBox txtParameterValue_upperRange_value_VAR_PTR;
        internal Label lblParameterName_lowerRange_value_VAR_PTR;
        internal TextBox txtParameterValue_lowerRange_value_VAR_PTR;
        /// <summary>
        /// Holds the alarm and saturation type, the loop alarm code and the two alarm levels; the
        /// saturation levels get the next canvas.
        /// </summary>
        internal Canvas canvasProofTestReportSecurity;
        internal Label lblParameterName_alarm_type_VAR_PTR;
        internal TextBox txtParameterValue_alarm_saturation_type_local_VAR_PTR;
        internal Label lblParameterName_loop_alarm_code_VAR_PTR;
        internal TextBox txtParameterValue_loop_alarm_code_VAR_PTR;
        internal Label lblParameterName_high_alarm_level_VAR_PTR;
        internal TextBox txtParameterValue_high_alarm_level_VAR_PTR;
        internal Label lblParameterName_low_alarm_level_VAR_PTR;
        internal TextBox txtParameterValue_low_alarm_level_VAR_PTR;
        internal Canvas canvasProofTestReportSecuritySaturation;
        internal Label lblParameterName_high_saturation_level_VAR_PTR;
        internal TextBox txtParameterValue_high_saturation_level_VAR_PTR;
        internal Label lblParameterName_low_saturation_level_VAR_PTR;
        internal TextBox txtParameterValue_low_saturation_level_VAR_PTR;
        /// <summary>
        /// Holds the security heading and the write protect, external buttons, local keys and
        /// password protection boxes.
        /// </summary>
        internal Canvas canvasProofTestReportSecurityOther;
        internal Label lblParameterName_security_all_VAR_PTR;
        internal Label lblParameterName_write_protect_VAR_PTR;
        internal TextBox txtParameterValue_write_protect_VAR_PTR;
        internal Label lblParameterName_externalButtonsAssignment_VAR_PTR;
        internal TextBox txtParameterValue_externalButtonsAssignment_VAR_PTR;
        internal Label lblParameterName_localKeysControl_VAR_PTR;
        internal TextBox txtParameterValue_localKeysControl_VAR_PTR;
        internal Label lblParameterName_loiPasswordProtection_VAR_PTR;
        internal TextBox txtParameterValue_loiPasswordProtection_VAR_PTR;
        /// <summary>
        /// Holds a heading and four assign boxes, one each for PV, SV, TV and QV.
        /// </summary>
        internal Canvas canvasProofTestReportMappedVariables;
        internal Label lblParameterName_mapped_variables_all_VAR_PTR;
        internal Label lblParameterName_pv_VAR_PTR;
        /// <summary>
        /// Assign boxes for pv, sv, tv and qv use the same shared TextChanged handler as the value
        /// boxes.
        /// </summary>
        internal TextBox txtParameterAssign_pv_VAR_PTR;
        internal Label lblParameterName_sv_VAR_PTR;
        internal TextBox txtParameterAssign_sv_VAR_PTR;
        internal Label lblParameterName_tv_VAR_PTR;
        internal TextBox txtParameterAssign_tv_VAR_PTR;
        internal Label lblParameterName_qv_VAR_PTR;
        internal TextBox txtParameterAssign_qv_VAR_PTR;
        /// <summary>
        /// Holds a heading, the four scaled-point boxes and the scaled units box.
        /// </summary>
        internal Canvas canvasProofTestReportScaledVariable;
        internal Label lblParameterName_scaled_variable_all_VAR_PTR;
        internal Label lblParameterName_scaled_point_x_1_VAR_PTR;
        internal TextBox txtParameterValue_scaled_point_x_1_VAR_PTR;
        internal Label lblParameterName_scaled_point_x_2_VAR_PTR;
        internal TextBox txtParameterValue_scaled_point_x_2_VAR_PTR;
        internal Label lblParameterName_scaled_point_y_1_VAR_PTR;
        internal TextBox txtParameterValue_scaled_point_y_1_VAR_PTR;
        internal Label lblParameterName_scaled_point_y_2_VAR_PTR;
        internal TextBox txtParameterValue_scaled_point_y_2_VAR_PTR;
        internal Label lblParameterName_scaled_units_string_long_VAR_PTR;
        internal TextBox txtParameterValue_scaled_units_string_long_VAR_PTR;
        /// <summary>
        /// Holds the sensor frequency alerts; the scaled variable alerts follow in
        /// canvasProofTestReportSVAlerts, the last configuration sub-canvas.
        /// </summary>
        internal Canvas canvasProofTestReportAlerts;
        internal Label lblParameterName_alerts_all_VAR_PTR;
        internal Label lblParameterName_outputSensFreq_alert_hi_level_VAR_PTR;
        internal TextBox txtParameterValue_outputSensFreq_alert_hi_level_VAR_PTR;
        internal Label lblParameterName_outputSensFreq_alert_low_level_VAR_PTR;
        internal TextBox txtParameterValue_outputSensFreq_alert_low_level_VAR_PTR;
        internal Label lblParameterName_outputSensFreq_alert_mode_VAR_PTR;
        internal TextBox txtParameterValue_outputSensFreq_alert_mode_VAR_PTR;
        internal Canvas canvasProofTestReportSVAlerts;
        internal Label lblParameterName_scaledVariableValue_alert_hi_level_VAR_PTR;
        internal TextBox txtParameterValue_scaledVariableValue_alert_hi_level_VAR_PTR;
        internal Label lblParameterName_scaledVariableValue_alert_low_level_VAR_PTR;
        internal TextBox txtParameterValue_scaledVariableValue_alert_low_level_VAR_PTR;
        internal Label lblParameterName_scaledVariableValue_alert_mode_VAR_PTR;
        internal TextBox txtParameterValue_scaledVariableValue_alert_mode_VAR_PTR;
        /// <summary>
        /// Added straight to canvasProofTestReport, after canvasProofTestReportDetails, not inside
        /// it.
        /// </summary>
        internal Label lblParameterName_mandatory_field_note_PTR;
        /// <summary>
        /// Refresh and Save sit on canvasProofTest itself, outside the report canvas.
        /// </summary>
        internal Button btnRefresh;
        /// <summary>
        /// Added after btnRefresh; each button has its own Click handler.
        /// </summary>
        internal Button btnSave;
        /// <summary>
        /// Last child of canvasProofTest, so it draws above both buttons and both inner canvases.
        /// </summary>
        internal Image imgVelledex;

        #region Methods

        #region UI_Interface

        #region Operations

        /// <summary>
        /// Added after canvasProofTest, so the prompt draws over the proof-test area.
        /// </summary>
        internal Canvas canvasActionPrompt;
        /// <summary>
        /// The only child of canvasActionPrompt.
        /// </summary>
        internal Label lblActionPrompt;

        #endregion

        #region Parameters

        /// <summary>
        /// The last child of userInterface, so it draws above everything else.
        /// </summary>
        internal Canvas canvasMethodExecution;
        /// <summary>
        /// The header and prompt Labels come first in the dialog, so the input controls added after
        /// them draw on top.
        /// </summary>
        internal Label lblHeaderExecutingMethod;
        internal Label lblPromptMessage;
        /// <summary>
        /// A TextBlock, not a TextBox, so it only shows text, takes no input and has no handlers.
        /// </summary>
        internal TextBlock txtPromptMessage;
        /// <summary>
        /// UInt input uses the UInt text filter and the shared key handler.
        /// </summary>
        internal TextBox txtInputUIntExecutingMethod;
        /// <summary>
        /// Only the shared PreviewKeyDown handler is attached to this box.
        /// </summary>
        internal TextBox txtInputFloatExecutingMethod;
        /// <summary>
        /// String input uses txtParameterValue_PreviewTextInput, not the UInt filter.
        /// </summary>
        internal TextBox txtInputStringExecutingMethod;
        /// <summary>
        /// No selection handler is attached, so picking an item runs no code on its own.
        /// </summary>
        internal ComboBox cmbInputExecutingMethod;
        /// <summary>
        /// OK and Cancel each have their own Click handler.
        /// </summary>
        internal Button btnMethodExecutionOk;
        internal Button btnMethodExecutionCancel;

        #region Report_to_PDF

        #region New_Implementation
        #endregion

        #endregion
        #endregion

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion
    }
}
