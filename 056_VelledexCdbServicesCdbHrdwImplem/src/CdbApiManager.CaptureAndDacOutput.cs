using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;
using CDataEnumeration = Velledex.CdbServices.CdbHrdwInterfaces.ICharacterization.CDataEnumeration;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
      {

          #region [CDB API Diagnostics Implementation]
          ///-------------------------------------------------------------------------
          /// <summary>This module allows exercising the CDB functional blocks</summary>
          ///-------------------------------------------------------------------------
          public sealed partial class Diagnostics
          {
              #region [Diagnostics/Signal]
              // Measures the AI output signals used by IO board and CDB on both the Diagnostics header and Main header.
              // This API is only valid in the Diagnostic Mode.
              // Each of the measurement points can be sampled individually or a number of measurements
              // will be gathered and averaged internally by the firmware before conversion in the unit of interest.
              // Once initiated, the CDB will return a number of measurements for each selected measurement point
              // and will repeat until a stop command is issued.
              // The iUniqueId field will be filled by API controller and used to assign request and response objects.
              // unsigned short usNumSamples is the number of samples
              // - 0 This value stops the message
              // - 0xFFFF continuous mode
              public sealed partial class Signal : SyncConfirmation, IDiagnostics.ISignal
              {
                  #region [Signals/Send]

                 internal void ConfirmPositiveReceived(ref CEvCdbSignalCnf evSignalCnf)
                  {
                      CEvCdbCnf cnfGen = evSignalCnf; // Derived to Base conversion
                      string message;

                      // Samples are only filled on an OK status. A failed status still reaches
                      // ConfirmReceived below with the previous sample array left in place.
                      if ((EStatus)cnfGen.m_Status == EStatus.OK)
                      {
                          CDataEnumeration.EPointId pointid;

                          switch (m_MeasPt)
                          {
                              case IDiagnostics.ESignalMeasPt.GAIN_REF:
                                  pointid = CDataEnumeration.EPointId.AMRC_GAIN_REF_ADC_COUNT;
                                  break;

                              default:
                                  string warning = "Not a valid Measurement Point to characterize: " + m_MeasPt.ToString();
                                  Log(warning, null, TraceEventType.Warning, EVerbosity.ERROR);
                                  // COUNT marks "no characterization point". Whether the later
                                  // correction runs then depends only on its numeric value being
                                  // non-zero.
                                  pointid = CDataEnumeration.EPointId.COUNT; // this id is not valid for characterizations.
                                  break;
                          }

                          // The output array is rebuilt to the confirmed sample count on every
                          // positive confirmation. With zero samples the array is empty and the
                          // loops below do nothing.
                          m_SignalSamples = new IDiagnostics.SignalSample[evSignalCnf.m_SignalSamples.Length];
                          for (int i = 0; i < m_SignalSamples.Length; i++)
                          {
                              m_SignalSamples[i] = new IDiagnostics.SignalSample();
                          }

                          byte TrexAddress = _mTrexFfAddress;
                          float measGaindBGain = 1, measOffsetdBGain = 1;

                          CDataEnumeration.EPointId varGainId, dBGainId;
                          // The measurement source flags pick the gain pair. The HA flag is tested
                          // first, so it wins when both HA and CH2 are set. With neither flag set,
                          // the channel 1 pair is used.
                          if((_mCurrentHrdwSel & EDiagnostics.MeasSrc.HA_MEAS) == EDiagnostics.MeasSrc.HA_MEAS)
                          {
                              varGainId = CDataEnumeration.EPointId.AMRC_VAR_GAIN;
                              dBGainId = CDataEnumeration.EPointId.AMRC_HA_CH1_CH2_DB_GAIN;
                          }
                          else if((_mCurrentHrdwSel & EDiagnostics.MeasSrc.CH2_MEAS) == EDiagnostics.MeasSrc.CH2_MEAS)
                          {
                              varGainId = CDataEnumeration.EPointId.AMRC_HF_VAR_GAIN_CH2;
                              dBGainId = CDataEnumeration.EPointId.AMRC_HF_CH1_G_CH2_DB_GAIN;
                          }
                          else
                          {
                              varGainId = CDataEnumeration.EPointId.AMRC_HF_VAR_GAIN_CH1;
                              dBGainId = CDataEnumeration.EPointId.AMRC_HF_CH1_DB_GAIN;
                          }

                          // Both calibration factors are applied only when both gain points are
                          // characterized. Otherwise both stay at 1 and the sample is scaled by
                          // nothing. For example, a corrected count of 1200 stays 1200.
                          if ((Characterization.IsMeasurementPointCharacterized(varGainId) )&& (Characterization.IsMeasurementPointCharacterized(dBGainId)))
                          {

                              EStatus eStatus = Characterization.GetAdjustedMeasurement(varGainId, ref measGaindBGain, CDataEnumeration.EUnits.COUNT, Single.NaN);
                              if (eStatus != EStatus.OK)
                              {
                                  // A failed lookup falls back to a neutral factor of 1 rather
                                  // than failing the whole confirmation. The first factor's
                                  // fallback is independent of the second.
                                  measGaindBGain = 1;
                              }
                              eStatus = Characterization.GetAdjustedMeasurement(dBGainId, ref measOffsetdBGain, CDataEnumeration.EUnits.COUNT, Single.NaN);
                              if (eStatus != EStatus.OK)
                              {
                                  measOffsetdBGain = 1;
                              }

                          }

                          for (int i = 0; i < evSignalCnf.m_SignalSamples.Length; i++)
                          {
                              m_SignalSamples[i].m_NodeAddr = evSignalCnf.m_SignalSamples[i].m_NodeAddr;
                              m_SignalSamples[i].m_Signal = (float)evSignalCnf.m_SignalSamples[i].m_Signal;
                              // The correction is skipped in characterized or calibration mode so
                              // those modes see the raw counts. It is also skipped when pointid
                              // converts to zero. In that case the raw signal copied just above is
                              // kept.
                              if ((!IsCharacterizedMode) && (!IsCalibrationMode) && (0u != (uint)pointid))
                              {
                                  float sigMeasValue = (float)evSignalCnf.m_SignalSamples[i].m_Signal;

                                  // The correction status overwrites the confirmation status. One
                                  // failed sample therefore makes the whole confirmation report
                                  // that failure, even though the other samples were filled in.
                                  cnfGen.m_Status = Characterization.GetAdjustedMeasurement
                                  (
                                      pointid,
                                      ref sigMeasValue,
                                      CDataEnumeration.EUnits.COUNT,
                                      Single.NaN
                                  );

                                  if (cnfGen.m_Status == EStatus.OK)
                                  {
                                      // The TREX node's samples are scaled by the dB-gain factor
                                      // and every other node by the variable-gain factor. For
                                      // example, a corrected count of 1000 with a factor of 1.02
                                      // becomes 1020. The address match only counts when the
                                      // stored TREX address is at or above the full-scale minimum.
                                      if ((TrexAddress >= (byte)EFieldDeviceAddress.TF_FULL_SCALE_ADDR_MIN) && (m_SignalSamples[i].m_NodeAddr == TrexAddress))
                                      {
                                          sigMeasValue *= measOffsetdBGain;
                                      }
                                      else
                                      {
                                          sigMeasValue *= measGaindBGain;
                                      }

                                      m_SignalSamples[i].m_Signal = sigMeasValue;

                                  }
                              }
                          }
                      }

                      message = "Signal.m_MoreFollows: " + m_SignalSamples + "";
                      Log(message, null, TraceEventType.Information, EVerbosity.TRACE);

                      // This must run on every path, because it is what releases the waiting Send
                      // for this unique id.
                      ConfirmReceived(cnfGen.m_Status, evSignalCnf.m_Handle.m_UniqueId);
                  }

                  // In general an API object member function can have a parameter of DelegateWaitForConfirmation
                  //   - It will be used to indicate if the object should wait for receiving a matching confirmation.
                  //     The matching is determined by the unique id in the CEventHandle of each event struct.
                  //   - Or have a callback delegate as parameter to receive asynchronous confirmation.
                  //     When sending the request API will insert this parameter as a DelegateAPIReceivedConfirmation with the request.
                  //     When the confirmation is received SerialCommPRC will then call back the delegate along with the confirmation
                  //     through the ReceiveFromPRC interface function of the API objects sending the Request.
                  //     Since they know about the Delegate the Receive Confirmation function can parse the Confirmation and
                  //     perform any required action based on the returned property.
                  public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      if (!CdbApiManager.IsInitialized())
                      {
                          CdbApiManager.Log("Signal.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.EINITIALIZED;
                      }

                      // The base Send must run first. It sets up m_RequestId and the confirmation
                      // wait that the request and Block below rely on.
                      base.Send(delWaitForConfirmation);

                      // Send a diagnostic Message.
                      CEvCdbSignalReq evRequest = new CEvCdbSignalReq();
                      evRequest.m_Handle.m_UniqueId = m_RequestId;
                      evRequest.m_Handle.m_Channel = 0;
                      evRequest.m_Handle.m_PcrId = 0;

                      evRequest.m_NumSamples = m_NumSamples;

                      string message;

                      message = "Signal.m_NumSamples: " + m_NumSamples.ToString();
                      Log(message, null, TraceEventType.Information, EVerbosity.TRACE);

                      IntPtr pReq = evRequest.Serialize();
                      DelegateTransmitRequesterType DelTransmitRequester;
                      // The delegate is read under the manager lock so that it is not replaced
                      // mid-read. The transmit call itself runs outside the lock.
                      lock (MApiManagerLock) { DelTransmitRequester = _mDelTransmitRequester; }
                      uint nStatus = DelTransmitRequester(EScClient.DIAGNOSTICS, evRequest.m_Handle.m_UniqueId, pReq, evRequest.SizeOf(), true);

                      if (nStatus != (UInt32)ETP.NONE)
                      {
                          Log("Signal.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE);
                          // After a failed transmit the unique id is dropped so a late or absent
                          // confirmation is not matched to this object. No Block is done on this
                          // path.
                          RemoveUniqueIdReference();
                          return EStatus.ETRANSMIT;
                      }

                      // If no delegate was specified block until confirmation is received
                      Block(25000); // 25 seconds: 8 Time Sync tries (3 secs each) + few seconds of additional margin.
                    
	                        return (m_Status);
                  }
                  #endregion

              }
              #endregion

              #region [Diagnostics/DetectNetwork]
              // BP board will automatically detect the FF network type when the four field devices
              // are powered up and one of them starts to communicate with BP.
              // While the four field devices are waiting for the comm request from CDB, they just do nothing.
              /// <summary>
              ///  To make it easier for customer to verify the FF type,
              ///  CDB provides this API to allow  to identify the FF network type.
              ///  Before the field device initiate the FF communicatoin to Mobilizer,
              ///  the field device will wait for a certain period, and then time out.
              /// </summary>

              public sealed class DetectNetwork : SyncConfirmation, IDiagnostics.IDetectNetwork
              {
                  #region Public Properties

                  public IDiagnostics.ENetworkType m_Network { get; set; }
                  #endregion

                  #region Constructor

                  public DetectNetwork()
                  {
                      // BRIDGE is only the value reported until a confirmation overwrites it. It
                      // is not a detected result.
                      m_Network = IDiagnostics.ENetworkType.BRIDGE;
                  }

                  #endregion

                  #region [DetectNetwork/Send]

                  internal void ConfirmPositiveReceived(ref CEvCdbDetectNetworkCnf evDetectNetworkCnf)
                  {
                      // The network is stored before ConfirmReceived so a waiter released by that
                      // call already sees the detected type.
                      m_Network = evDetectNetworkCnf.m_Network;
                      string message = "DetectNetwork.m_Network: " + m_Network.ToString();
                      Log(message, null, TraceEventType.Information, EVerbosity.TRACE);
                      CEvCdbCnf cnfGen = evDetectNetworkCnf; // Derived to Base conversion
                      ConfirmReceived(cnfGen.m_Status, evDetectNetworkCnf.m_Handle.m_UniqueId);
                  }

                  // In general an API object member function can have a parameter of DelegateWaitForConfirmation
                  //   - It will be used to indicate if the object should wait for receiving a matching confirmation.
                  //     The matching is determined by the unique id in the CEventHandle of each event struct.
                  //   - Or have a callback delegate as parameter to receive asynchronous confirmation.
                  //     When sending the request API will insert this parameter as a DelegateAPIReceivedConfirmation with the request.
                  //     When the confirmation is received SerialCommPRC will then call back the delegate along with the confirmation
                  //     through the ReceiveFromPRC interface function of the API objects sending the Request.
                  //     Since they know about the Delegate the Receive Confirmation function can parse the Confirmation and
                  //     perform any required action based on the returned property.
                  public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      if (!CdbApiManager.IsInitialized())
                      {
                          CdbApiManager.Log("DetectNetwork.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.EINITIALIZED;
                      }

                      base.Send(delWaitForConfirmation);

                      // Send a diagnostic Message.
                      CEvCdbDetectNetworkReq evRequest = new CEvCdbDetectNetworkReq();
                      evRequest.m_Handle.m_UniqueId = m_RequestId;
                      evRequest.m_Handle.m_Channel = 0;
                      evRequest.m_Handle.m_PcrId = 0;

                      IntPtr pReq = evRequest.Serialize();
                      DelegateTransmitRequesterType DelTransmitRequester;
                      lock (MApiManagerLock) { DelTransmitRequester = _mDelTransmitRequester; }
                      uint nStatus = DelTransmitRequester(EScClient.DIAGNOSTICS, evRequest.m_Handle.m_UniqueId, pReq, evRequest.SizeOf(), true);

                      if (nStatus != (UInt32)ETP.NONE)
                      {
                          Log("DetectNetwork.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE);
                          RemoveUniqueIdReference();
                          return EStatus.ETRANSMIT;
                      }

                      Block(Timeout);
                    
                        return (m_Status);
                  }
                  #endregion

              }
              #endregion

              #region [Diagnostics/StartAdcCapture]
              // CDB will send the raw ADC counter and filtered ADC counter to host after enabled the capture.
              // There are three triggers that can be used to trigger the ADC capture.
              // - The MB button trigger or watchdog trigger is asynchronous.
              // - The Field Device Status supports the synchronous trigger.
              // - The event trigger is used when capturing the ADC counter in certain period for observing the FF communication status.
              // In the case of watchdog trigger, capture should be started 0.25second prior to the watchdog trigger occurrence.
              // It is the host responsibility to detect the watchdog trigger.
              // Once a watchdog event has occurred, CDB will capture ADC counter for 1.1second.
              //  Trigger pressing Mobilizer button
              //          - Mobilizer sends ADC capture started message to HOST immediately
              //          - Mobilizer sends ADC capture to host every 1.1 second util to the end of the capture
              //  Trigger Watchdog event
              //          - Mobilier will wait for the test collection period table to send the capture start message towards Field Device
              //          - The command will received by all Field Devices and they will execute the command at SF2
              //          - After the every Field Device FFs, it will capture 1.100 seconds of data and send a confirm/TDC_capture_data_ind to the Host
              /// <summary>
              /// This message initiates the capture of ADC output and feedback DAC counts. The ADC counts represent
              /// the received device data while the DAC counts represent the Mobilizer transmitter. In order to account
              /// for capture latency, the ADC capture is circular where only 0.512 seconds of post-trigger data is captured.
              /// The CDB will provide as pre-trigger data as possible by buffering prior ADC samples where the latency is
              /// derived by time stamp of trigger event.
              /// This API response is received in two different steps.
              /// The response is received immediately from firmware only indicating the capture initiated and it is NOT the
              /// final API response. The final response, including the ADC data and capture timestamp, is received following
              /// the end of capture
              /// </summary>
              /// <returns></returns>
              public sealed class StartAdcCapture : SyncConfirmation, IDiagnostics.IStartAdcCapture
              {
                  #region Public Properties

                  public IDiagnostics.ETrigger m_Trigger { get; set; }
                  public byte m_Address { get; set; }
                  public byte m_PreCaptureSizeSelect { get; set; }

                  #endregion

                  #region Constructor

                  public StartAdcCapture()
                  {
                      // The default trigger is the Mobilizer button, cast across from the capture
                      // events enumeration. Address and pre-capture size both default to 0.
                      m_Trigger = (IDiagnostics.ETrigger)IDiagnostics.EAdcCaptureEvents.MOBILIZER_BUTTON;
                      m_Address = 0;
                      m_PreCaptureSizeSelect = 0;
                  }

                  public StartAdcCapture(IDiagnostics.ETrigger trigger, byte address, byte preCaptureSizeSelect)
                  {
                      m_Trigger = trigger;
                      m_Address = address;
                      m_PreCaptureSizeSelect = preCaptureSizeSelect;
                  }

                  #endregion

                  #region [StartAdcCapture/Send]

                  // In general an API object member function can have a parameter of DelegateWaitForConfirmation
                  //   - It will be used to indicate if the object should wait for receiving a matching confirmation.
                  //     The matching is determined by the unique id in the CEventHandle of each event struct.
                  //   - Or have a callback delegate as parameter to receive asynchronous confirmation.
                  //     When sending the request API will insert this parameter as a DelegateAPIReceivedConfirmation with the request.
                  //     When the confirmation is received SerialCommPRC will then call back the delegate along with the confirmation
                  //     through the ReceiveFromPRC interface function of the API objects sending the Request.
                  //     Since they know about the Delegate the Receive Confirmation function can parse the Confirmation and
                  //     perform any required action based on the returned property.
                  public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      if (!CdbApiManager.IsInitialized())
                      {
                          CdbApiManager.Log("StartAdcCapture.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.EINITIALIZED;
                      }

                      base.Send(delWaitForConfirmation);

                      // Send a diagnostic Message.
                      CEvCdbStartAdcCaptureReq evRequest = new CEvCdbStartAdcCaptureReq();
                      evRequest.m_Handle.m_UniqueId = m_RequestId;
                      evRequest.m_Handle.m_Channel = 0;
                      evRequest.m_Handle.m_PcrId = 0;

                      evRequest.m_Trigger = m_Trigger;
                      evRequest.m_Address = m_Address;
                      evRequest.m_PreCaptureSizeSelect = m_PreCaptureSizeSelect;

                      string message;

                      message = "StartAdcCapture.m_Trigger: " + m_Trigger.ToString();
                      message += "\nStartAdcCapture.m_Address: " + m_Address.ToString();
                      message += "\nStartAdcCapture.m_PreCaptureSizeSelect: " + m_PreCaptureSizeSelect.ToString();

                      Log(message, null, TraceEventType.Information, EVerbosity.TRACE);

                      IntPtr pReq = evRequest.Serialize();
                      DelegateTransmitRequesterType DelTransmitRequester;
                      lock (MApiManagerLock) { DelTransmitRequester = _mDelTransmitRequester; }
                      uint nStatus = DelTransmitRequester(EScClient.DIAGNOSTICS, evRequest.m_Handle.m_UniqueId, pReq, evRequest.SizeOf(), true);

                      if (nStatus != (UInt32)ETP.NONE)
                      {
                          Log("StartAdcCapture.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE);
                          RemoveUniqueIdReference();
                          return EStatus.ETRANSMIT;
                      }

                      // If no delegate was specified block until confirmation is received
                      Block(Timeout);

                      return (m_Status);
                  }
                  #endregion

              }
              #endregion

              #region [Diagnostics/StopAdcCapture]

              /// <summary>
              ///  This command will stop the ADC capture and clear and reset receive buffers.
              /// </summary>
              /// <returns></returns>

              public sealed class StopAdcCapture : SyncConfirmation, IDiagnostics.IStopAdcCapture
              {

                  #region [StopAdcCapture/Send]

                  // In general an API object member function can have a parameter of DelegateWaitForConfirmation
                  //   - It will be used to indicate if the object should wait for receiving a matching confirmation.
                  //     The matching is determined by the unique id in the CEventHandle of each event struct.
                  //   - Or have a callback delegate as parameter to receive asynchronous confirmation.
                  //     When sending the request API will insert this parameter as a DelegateAPIReceivedConfirmation with the request.
                  //     When the confirmation is received SerialCommPRC will then call back the delegate along with the confirmation
                  //     through the ReceiveFromPRC interface function of the API objects sending the Request.
                  //     Since they know about the Delegate the Receive Confirmation function can parse the Confirmation and
                  //     perform any required action based on the returned property.
                  public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      if (!CdbApiManager.IsInitialized())
                      {
                          CdbApiManager.Log("StopAdcCapture.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.EINITIALIZED;
                      }

                      base.Send(delWaitForConfirmation);

                      // Send a diagnostic Message.
                      CEvCdbStopAdcCaptureReq evRequest = new CEvCdbStopAdcCaptureReq();
                      evRequest.m_Handle.m_UniqueId = m_RequestId;
                      evRequest.m_Handle.m_Channel = 0;
                      evRequest.m_Handle.m_PcrId = 0;

                      IntPtr pReq = evRequest.Serialize();
                      DelegateTransmitRequesterType DelTransmitRequester;
                      lock (MApiManagerLock) { DelTransmitRequester = _mDelTransmitRequester; }
                      uint nStatus = DelTransmitRequester(EScClient.DIAGNOSTICS, evRequest.m_Handle.m_UniqueId, pReq, evRequest.SizeOf(), true);

                      if (nStatus != (UInt32)ETP.NONE)
                      {
                          Log("StopAdcCapture.Send(): Transmit unsuccessful", null, TraceEventType.Information, EVerbosity.TRACE);
                          RemoveUniqueIdReference();
                          return EStatus.ETRANSMIT;
                      }

                      Block(Timeout);

                      return (m_Status);
                  }
                  #endregion
              }

              #endregion

              #region [Diagnostics/StartDacOutput]
              // Starts an output signal ramp on the AO values to the field device.
              // StartVal is the start  value and EndVal the end value of the ramp.
              // NumSteps is the number of AO steps from StartVal to EndVal.
              // One AO step is produced every 62,500 microsecond.
              // During the sweep, the current value will be sent to all field devices other than the TransFFMaster.
              // After performing the requested number of ramp steps
              //  - if "RESTART" option is specified, CDB will restart the ramp from the begining.
              //  - if StartVal and EndVal are equal to 0, CDB will set the ramp value to 0 and stop sending.
              //  - Otherwise, CDB will continue to send the last position of the current ramp.
              // Host should confirm that the measurement is within the range by Mobilizer current meter.
              /// <summary>
              /// Controls the device under test (DUT) output to a series of host commanded current steps.
              /// A user selectable start current and end current define an interval and the number of steps
              /// by which the current progress from the start current to the end current. Each step occurs autonomously in { 0.05, 0.5, 1.0, 2.0, 5.0, 10.0, 15.0, 30.0, 60.0, 120.0 } second steps
              /// </summary>
              /// <returns></returns>

              public sealed partial class StartDacOutput : SyncConfirmation, IDiagnostics.IStartDacOutput
              {
                  #region Public Properties

                  public float m_StartVal { get; set; }
                  public float m_EndVal { get; set; }
                  public ushort m_NumSteps { get; set; }
                  public IDiagnostics.EOutOpts m_OutOpts { get; set; }
                  public byte m_OutPeriod { get; set; }

                  private bool _mDacConfigurationIsInProgress = false;
                  private DelegateWaitForConfirmation _mDacConfiguredConfirmation = null;

                  // Private members to store local copy of DAC config.
                  private float _mStartVal = 0;
                  private float _mEndVal = 0;
                  private UInt16 _mNumSteps = 0;
                  private IDiagnostics.EOutOpts _mOutOpts = 0;
                  private byte _mOutPeriod = 0;
                  #endregion

                  #region PID

                  // The above constructor settings will force the ramp to start and within 20 ms of the Start requst from the Host:
                  // * EndVal, 
                  // * and 0.5 * max slope (i.e. the esitmated slope of the amp output)
                  //
                  // Sequence of DAC values sent to the field transmitter, after receiving start command from the host,:
                  // 	  EndVal, EndVal, EndVal ... 
                  //
                  // Or,
                  // The above constructor settings will force the ramp to start and within 20 ms of the Start requst from the Host:
                  // * EndVal, 
                  // * [EndVal + (EndVal - StartVal)/NumStep]
                  // * and 1.5 * max slope (i.e. the esitmated slope of the amp output)
                  //
                  // Sequence of DAC values sent to the field transmitter, after receiving start command from the host,:
                  // 	  EndVal + (EndVal - StartVal)/NumStep
                  // 	  EndVal + (EndVal - StartVal)/NumStep
                  //   EndVal + (EndVal - StartVal)/NumStep...
                  //----------------------------------------------------------------------------
                  // EndVal == StartVal, DacOpts == DAC_OUT_CONSTANT, NumStep = (0 OR 1), Period = (63 OR 255)
                  //
                  // Based on the above analysis all we need to determine when waiting for the
                  //last DAC transimitted over wire is determined by the following condition:
                  //      if (ReceivedDac == ExpectedDac)
                  //          ---> wait for 20ms or jus timeout
                  //      else if (ReceivedDac == ExpectedDac+ (EndValulev - StartVal)/NumStep)
                  //          ---> wait for 40ms or just timeout

                  private PID _PID;  // Proportioal Integral Derivative Controller wrapper
                  private float _SetpointCfgd;  // Setpoint
                  private float _Setpoint;  // Setpoint
                  private float m_LastFeedbackMeas;
                  private IDiagnostics.ICurrent _HartTermCurrentDacFeedbackMeas; // Electrical IDiagnostics.ICurrent measure instance
                  private bool _IsOutputInTransition;

                  private TempMeasManager _TempMeasManager = TempMeasManager.InvokeSingleInstance(TempMeasTargetRate_Sec);

                  /// <summary>
                  /// A relative threshold of 0.001 means 0.1%. For example, at a 10.0 setpoint a
                  /// change under 0.01 counts as stable.
                  /// </summary>
                  private readonly float _DacOutputStabilityThreshold = 0.001f; //0.1%
                  #endregion

                  #region Constructor

                  public StartDacOutput()
                  {
                      // Initialize local varibles
                      _mStartVal = 0;
                      _mEndVal = 0;
                      _mNumSteps = 0;
                      _mOutOpts = 0;
                      _mOutPeriod = 0;

                      // Initialize public properties.
                      m_StartVal = 0;
                      m_EndVal = 0;
                      m_NumSteps = 0;
                      m_OutOpts = 0;
                      m_OutPeriod = 0;

                      // Initialize PID Controller.
                      _PID = new PID();
                      _SetpointCfgd = 0;
                      _Setpoint = 0;
                      m_LastFeedbackMeas = Single.NaN;
                      // The output starts as "in transition" so feedback is not treated as settled
                      // until the DAC has been configured.
                      _IsOutputInTransition = true;
                      // The default constructor starts UNINITIALIZED. Send only transmits in
                      // PID_DISABLED, so an object built this way does not send until its state
                      // changes elsewhere.
                      _DacState = EDacState.UNINITIALIZED;

                      // Initalize HART Termination Current Sense Line feedback
                      bool IsHighAccuracyMeasAndSrcSupported = false;
                      _HartTermCurrentDacFeedbackMeas = new Diagnostics.Current((IDiagnostics.ECurrentMeasPt)IDiagnostics.ECurrentMeasPtEx.HART_TERM_CURRENT_SENSE, IsHighAccuracyMeasAndSrcSupported);
                  }

                  public StartDacOutput(float startVal, float endVal, ushort numSteps, IDiagnostics.EOutOpts outOpts, byte outPeriod = 0)
                  {
                      // Initialize local varibles
                      m_StartVal = startVal;
                      m_EndVal = endVal;
                      m_NumSteps = numSteps;
                      m_OutOpts = outOpts;
                      m_OutPeriod = outPeriod;

                      // Initialize PID Controller.
                      _PID = new PID();
                      m_LastFeedbackMeas = Single.NaN;
                      _IsOutputInTransition = true;
                      // The parameterized constructor starts PID_DISABLED, so its first Send
                      // transmits directly. It leaves the private copies and setpoints at their
                      // field defaults.
                      _DacState = EDacState.PID_DISABLED;

                      // Initalize HART Termination Current Sense Line feedback
                      bool IsHighAccuracyMeasAndSrcSupported = false;
                      _HartTermCurrentDacFeedbackMeas = new Diagnostics.Current((IDiagnostics.ECurrentMeasPt)IDiagnostics.ECurrentMeasPtEx.HART_TERM_CURRENT_SENSE, IsHighAccuracyMeasAndSrcSupported);
                  }

                  #endregion

                  #region [StartDacOutput/Send]

                  // In general an API object member function can have a parameter of DelegateWaitForConfirmation
                  //   - It will be used to indicate if the object should wait for receiving a matching confirmation.
                  //     The matching is determined by the unique id in the CEventHandle of each event struct.
                  //   - Or have a callback delegate as parameter to receive asynchronous confirmation.
                  //     When sending the request API will insert this parameter as a DelegateAPIReceivedConfirmation with the request.
                  //     When the confirmation is received SerialCommPRC will then call back the delegate along with the confirmation
                  //     through the ReceiveFromPRC interface function of the API objects sending the Request.
                  //     Since they know about the Delegate the Receive Confirmation function can parse the Confirmation and
                  //     perform any required action based on the returned property.
                  public override EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      EStatus eStatus = EStatus.ERROR;

                      // Update dac output state
                      _IsOutputInTransition = true; // reset to true, when DAC output is switched from running to stopped or newly configured.
                      // The PID is reset on every Send so a new configuration does not inherit
                      // integral state from the previous run. 20 is the DAC period in ms.
                      _PID.Reset(20); // 20ms is the dac period

                      if (_DacState == EDacState.PID_ENABLED)
                      {
                          // The feedback loop is asked to stop by moving to PENDING. The loop
                          // itself is expected to set PID_DISABLED, which is polled here every 50
                          // ms for up to 500 ms.
                          _DacState = EDacState.PID_DISABLE_PENDING;

                          // Wait up to 0.5 sec for the Dac calibration to be stopped
                          for (int msecCounter = 0; msecCounter < 500; msecCounter += 50)
                          {
                              Thread.Sleep(50);
                              if (_DacState == EDacState.PID_DISABLED)
                              {
                                  // Stop the Dac Calibration
                                  break;
                              }
                          }
                      }

                      // If the loop never acknowledged the stop, the result is ETIMEOUT and
                      // nothing is transmitted, because the state is not PID_DISABLED.
                      if (_DacState == EDacState.PID_DISABLE_PENDING)
                      {
                          eStatus = EStatus.ETIMEOUT;
                      }

                      // Send DacOuput request
                      if (_DacState == EDacState.PID_DISABLED)
                      {
                          // With the PID off, the configured setpoint is the requested end value.
                          // The PID state starts from it once feedback begins.
                          _SetpointCfgd = m_EndVal; // when PID is disabled DAC will be configured directly to what is requested by the Host  
                          _Setpoint = _SetpointCfgd;  // Just an initial value until we start HART Current Sense feedback
                          _mStartVal = m_StartVal;
                          _mEndVal = m_EndVal;
                          eStatus = _Send(delWaitForConfirmation);
                      }

                      if ((!IsCharacterizedMode) && (!IsCalibrationMode) && (eStatus == EStatus.OK))
                      {
                          if (IsHighAccMeasAndSrcSupported)
                          {
                              // Closed-loop adjustment only starts for a constant output with a
                              // non-zero end value. It also requires an OK send outside
                              // characterized and calibration modes, on hardware with
                              // high-accuracy measure and source. In every other case the output
                              // stays open-loop.
                              if ((_mOutOpts == IDiagnostics.EOutOpts.DAC_OUT_CONSTANT) && (_mEndVal != 0))
                              {
                                  // PID_ENABLED is set before feedback monitoring starts so the
                                  // first callback already sees the enabled state.
                                  _DacState = EDacState.PID_ENABLED;
                                  // Start monitoring the HART termination current sense
                                  eStatus = ((ICdbApi)_HartTermCurrentDacFeedbackMeas).Send(AdjDacSetpointCallback);
                              }
                          }
                      }

                      return (eStatus);
                  }

                  private EStatus _Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
                  {
                      EStatus eStatus = EStatus.OK;

                      if (!CdbApiManager.IsInitialized())
                      {
                          CdbApiManager.Log("StartDacOutput.Send(): Not Initialized", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.EINITIALIZED;
                      }
                      // If DAC configuration is in progress, then send unsuccessful response to Requestor
                      else if (_mDacConfigurationIsInProgress)
                      {
                          CdbApiManager.Log("StartDacOutput.Send(): DAC Configuration in progress", null, TraceEventType.Error, EVerbosity.ERROR);
                          return EStatus.ECONFIGURING;
                      }

                      // If DAC configuration is not in progress, then submit a thread in Pool thread.
                      _mDacConfigurationIsInProgress = true;
                      _mStartVal = m_StartVal;
                      _mEndVal = m_EndVal;
                      _mNumSteps = m_NumSteps;
                      _mOutOpts = m_OutOpts;
                      _mOutPeriod = m_OutPeriod;

                      // With no delegate, the configuration runs on the caller's thread and its
                      // status is taken from m_Status. With a delegate, it runs on the thread pool
                      // and the status stays OK here.
                      if (delWaitForConfirmation == null)
                      {
                          // Do some tedious calculation for TF support
                          _mDacConfiguredConfirmation = null;
                          DacConfiguration(null);
                          eStatus = m_Status;
                      }
                      else
                      {
                          _mDacConfiguredConfirmation = delWaitForConfirmation;
                          ThreadPool.QueueUserWorkItem(new WaitCallback(DacConfiguration));
                      }

                      // Configuration finished or failed
                      if (delWaitForConfirmation == null || eStatus != EStatus.OK)
                      {
                          if (eStatus != EStatus.ECONFIGURING)
                          {
                              _mDacConfigurationIsInProgress = false;
                          }
                      }

                      return (eStatus);
                  }

                  // Pool thread to support TF
                  private void DacConfiguration(object instance)
                  {
                      EStatus eStatus;

                      // Get current Dac PGA gain value;
                      CDataEnumeration.EPointId TFDacDBGainId = CDataEnumeration.EPointId.AMRC_HF_TF_DB_GAIN;

                      // In characterized or calibration mode no gain or temperature correction is
                      // applied. The stored private values are sent unchanged.
                      if ((!IsCharacterizedMode) && (!IsCalibrationMode))
                      {
                          float startVal, endVal;

                          if (!IsHighAccMeasAndSrcSupported)
                          {
                              // Test Field Configuration
                              // is requested for the first time.
                              if (Characterization.IsMeasurementPointCharacterized(CDataEnumeration.EPointId.AMRC_TDC_HF_TF_DB_PGA_SG_INFO) && _mCurrentDacPotValue == DefaultDacPotValue)
                              {
                                  float measuredTFDacGain = 4.0f;
                                  eStatus = Characterization.GetAdcCount(CDataEnumeration.EPointId.AMRC_TDC_HF_TF_DB_PGA_SG_INFO, ref measuredTFDacGain,
                                      CDataEnumeration.EUnits.dB);

                                  if (eStatus != EStatus.OK)
                                  {
                                      // Send DAC output request unsucessful 
                                      Log("StartDacOutput.SetPot: Unsuccessful", null, TraceEventType.Error, EVerbosity.ERROR);
                                      Callback(eStatus);
                                      return;
                                  }

                                  // The pot setting is the dB gain plus one, truncated to a byte.
                                  // For example, 4.7 dB gives 5. The value must fall within 0 to
                                  // 255.
                                  byte configPotVal = (byte)(measuredTFDacGain + 1);
                                  IHrdwCfg.ISetPot cfgReq = new HrdwCfg.SetPot(configPotVal, IHrdwCfg.EPotentiometerId.POT_1);
                                  eStatus = ((ICdbApi)cfgReq).Send(null);

                                  if (eStatus != EStatus.OK)
                                  {
                                      Callback(eStatus);
                                      return;
                                  }

                                  // save it into the CdbApiManager's private member variable if writing it to the device succeed
                                  _mCurrentDacPotValue = configPotVal;
                              }
                          }
                          else
                          {
                              TFDacDBGainId = CDataEnumeration.EPointId.AMRC_HA_TF_DB_GAIN;
                          }

                          // Adjuste the DAC config received in a codeword and 
                          // convert it wire counts based on measured DAC gain
                          //   * When we have the PID running the PID setpoint is used
                          //     instead of the configured start and end values.
                          if (_DacState == EDacState.PID_ENABLED)
                          {
                              startVal = _Setpoint;
                              endVal = _Setpoint;
                          }
                          else
                          {
                              startVal = _mStartVal;
                              endVal = _mEndVal;
                          }

                          // Start and end are converted to wire counts with the chosen DAC gain
                          // point. Any failure reports through Callback and nothing is
                          // transmitted.
                          eStatus = Characterization.GetAdcCount(TFDacDBGainId, ref startVal, CDataEnumeration.EUnits.dB);
                          if (eStatus != EStatus.OK)
                          {
                              Callback(eStatus);
                              return;
                          }
                          _mStartVal = startVal;

                          eStatus = Characterization.GetAdcCount(TFDacDBGainId, ref endVal, CDataEnumeration.EUnits.dB);
                          if (eStatus != EStatus.OK)
                          {
                              Callback(eStatus);
                              return;
                          }
                          _mEndVal = endVal;

                          if (!IsHighAccMeasAndSrcSupported)
                          {
                              // Get Mobilizer Temperature
                              IHrdwCfg.ITemperature temperature = new HrdwCfg.Temperature(IDiagnostics.EAdcId.HART_TERM_VOLTAGE);

                              eStatus = ((ICdbApi)temperature).Send(null);

                              if (eStatus != EStatus.OK)
                              {
                                  Callback(eStatus);
                                  return;
                              }

                              float currentTemperature = temperature.m_Temperature;

                              // Assumes MAX +/- 0.5C of Mobilizer Temperature
                              Characterization.GetMeasurementAdjustedDueToTemperature(TFDacDBGainId, currentTemperature,
                                  ref _mStartVal, 0.5f);
                              Characterization.GetMeasurementAdjustedDueToTemperature(TFDacDBGainId, currentTemperature,
                                  ref _mEndVal, 0.5f);
                          }
                      }

                      // Send DacOuputRequest
                      eStatus = SendDacOutputRequest();

                      Callback(eStatus);
                  }

                  // Helper function for sending CDB request...
                  private EStatus SendDacOutputRequest()
                  {
                      // The base Send is called without a delegate, so the Block below always
                      // waits synchronously, even on the pool thread.
                      base.Send();

                      // Fill the payload
                      CEvCdbStartDacOutputReq evRequest = new CEvCdbStartDacOutputReq();
                      evRequest.m_Handle.m_UniqueId = m_RequestId;
                      evRequest.m_Handle.m_Channel = 0;
                      evRequest.m_Handle.m_PcrId = 0;

                      // The corrected float values are truncated to short on the wire. Fractions
                      // are dropped, and values outside the 16-bit range do not fit.
                      evRequest.m_StartVal = (short)_mStartVal;
                      evRequest.m_EndVal = (short)_mEndVal;
                      evRequest.m_NumSteps = _mNumSteps;
                      evRequest.m_OutOpts = _mOutOpts;
                      evRequest.m_OutPeriod = _mOutPeriod;

                      string message;

                      message = "StartDacOutput.m_StartVal: " + _mStartVal.ToString();
                      message += "\nStartDacOutput.m_Length: " + _mEndVal.ToString();
                      message += "\nStartDacOutput.m_NumSteps: " + _mNumSteps.ToString();
                      message += "\nStartDacOutput.m_OutOpts: " + _mOutOpts.ToString();
                      message += "\nStartDacOutput.m_OutPeriod: " + _mOutPeriod.ToString();

                      Log(message, null, TraceEventType.Information, EVerbosity.TRACE);

                      IntPtr pReq = evRequest.Serialize();
                      DelegateTransmitRequesterType DelTransmitRequester;
                      lock (MApiManagerLock) { DelTransmitRequester = _mDelTransmitRequester; }
                      uint nStatus = DelTransmitRequester(EScClient.DIAGNOSTICS, evRequest.m_Handle.m_UniqueId, pReq, evRequest.SizeOf(), true);

                      if (nStatus != (UInt32)ETP.NONE)
                      {
                          Log("StartDacOutput.Send(): Transmit unsuccessful", null, TraceEventType.Information,
                              EVerbosity.TRACE);
                          RemoveUniqueIdReference();
                          return EStatus.ETRANSMIT;
                      }

                      // If no delegate was specified block until confirmation is received
                      Block(Timeout);

                      return (m_Status);
                  }
                  #endregion

              }
              #endregion
          }
          #endregion
      }
}
