/*
 * Runs HART device discovery as a thread-pool job. InitiatePolling claims the in-progress flag,
 * and the job then turns the polling specifier into identify requests, sends each one through the
 * communication manager and waits for its answer. Polling by address parses a list or range of
 * addresses and repeats passes over those that have not yet answered, while tag, long-tag and
 * unique-id polling send one request each. Both flags are guarded by one lock, and HaltPolling
 * sets the halted flag that the address loops check. Progress, each new device and the final
 * result are raised as events, each one queued on its own pool work item.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Communication.HartInterfaces.AvengerXP;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Contexts;

namespace Velledex.Communication.HartImplementation.AvengerXP
{    
    public class AvengerHartPollingService : IHartPollingService
    {        
        /// <summary>
        /// Single lock behind both flags below; InitiatePolling also takes it directly to test and
        /// set the in-progress flag in one step.
        /// </summary>
        private readonly object _syncPolling = new object();

        private readonly ICommunicationManager _communicationManager;
        private readonly IHsiConfiguration _config;
        private readonly ILogger _eventLogger;
        private readonly CallContext _callContext;

        private bool _pollingHalted;
        private bool _pollingInProgress;

        /// <summary>
        /// Addresses 0 through 63 are accepted; anything higher fails ValidPollingAddress.
        /// </summary>
        private const uint MaxPollingAddress = 63;
        private const int DefaultPollingRetries = 3;
        /// <summary>
        /// Number of extra passes for address polling, set at the start of each job; 0 means a
        /// single pass.
        /// </summary>
        private int _pollingRetries;
        /// <summary>
        /// Address of the request being sent, recorded just before IdentifyDevice so that a found
        /// device is stored with the address that reached it.
        /// </summary>
        private uint _currentPollingAddress;

        public event EventHandler<HartPollingResult> PollingCompleted;
        public event EventHandler<HartPollingInfo> CurrentPollingInfo;
        public event EventHandler<HartPollingResult> NewDeviceFound;        

        /// <summary>
        /// Reads and writes go through the lock so that the polling job and a caller of HaltPolling
        /// see the same value.
        /// </summary>
        private bool PollingHalted
        {
            get
            {
                lock (_syncPolling)
                {
                    return _pollingHalted;
                }
            }
            set
            {
                lock (_syncPolling)
                {
                    _pollingHalted = value;
                }
            }
        }

        private bool PollingInProgress
        {
            get
            {
                lock (_syncPolling)
                {
                    return _pollingInProgress;
                }
            }
            set
            {
                lock (_syncPolling)
                {
                    _pollingInProgress = value;
                }
            }
        }  

        /// <summary>
        /// callContext is not null-checked; it is stored as given and put into every identify
        /// specifier.
        /// </summary>
        public AvengerHartPollingService(ICommunicationManager communicationManager, IHsiConfiguration config, ILogger eventLogger, CallContext callContext)
        {
            if (communicationManager == null) throw new ArgumentNullException("communicationManager");
            if (config == null) throw new ArgumentNullException("config");
            if (eventLogger == null) throw new ArgumentNullException("eventLogger");

            this._communicationManager = communicationManager;
            this._config = config;
            this._eventLogger = eventLogger;
            this._callContext = callContext;

            this.PollingInProgress = false;
            this.PollingHalted = false;
        }

        public bool InitiatePolling(HartPollingSpecifier pollingSpec)
        {
            if (pollingSpec == null) throw new ArgumentNullException("pollingSpec");

            // The check and the flag set are one atomic step, so only one of two calls made close
            // together can pass and queue a job.
            bool alreadyRunning;
            lock (_syncPolling)
            {
                alreadyRunning = _pollingInProgress;
                _pollingInProgress = true;
            }
            if (alreadyRunning)
            {
                LogEntry logEntry = new LogEntry("HART InitiatePolling was called when another was already running.", new List<string> { "Avenger", "Hart Polling Service" }, null, TraceEventType.Error);
                _eventLogger.Log(logEntry);
                return false;
            }
            
            bool queued = ThreadPool.QueueUserWorkItem((obj) =>
            {
                var pollingSpw = (HartPollingSpecifier)obj;

                // Clears any halt left over from an earlier run, so a halt only affects the job
                // that was running when it was requested.
                PollingHalted = false;
                PollingInProgress = true;

                // With the default of 3 retries the address loop runs passes 0 to 3, four in all;
                // the no-retry type forces 0, which gives one pass.
                _pollingRetries = (pollingSpw.PollingType == HartPollingType.ByPollingAddressNoRetry)?0:_config.Get<int>(AvengerHartHostComm.PollingRetries, DefaultPollingRetries);

                Status status;
                var startTicks = Environment.TickCount;

                Trace.WriteLine(string.Format("HART Polling Service - Initiate Polling - Type:{0} Value:{1}",pollingSpec.PollingType, pollingSpec.PollingValue));

                List<HartDeviceInformation> foundDevices = new List<HartDeviceInformation>();
                HartPollingResult pollingResult;
                try
                {                    
                    IdentifyDeviceSpecifier identifySpw;

                    switch (pollingSpw.PollingType)
                    {
                        case HartPollingType.ByPollingAddress:
                        case HartPollingType.ByPollingAddressNoRetry:
                            {
                                List<uint> pollingAddresses = ParsePollingAddresses(pollingSpw.PollingValue);
                                // The loop can end before the last pass once every listed address
                                // has answered, because found addresses are dropped from the list
                                // before each pass.
                                for (int retryPass = 0; pollingAddresses.Any() && retryPass <= _pollingRetries; retryPass++)
                                {
                                    // Found devices are removed from the address list so that a
                                    // retry pass polls only addresses that have not answered; on
                                    // the first pass nothing has been found yet.
                                    UpdatePollingBasedOnFound(ref foundDevices, ref pollingAddresses);

                                    foreach (uint addr in pollingAddresses)
                                    {
                                        // A halt is honoured between addresses, and the request
                                        // already sent still runs to completion. With 3 retries
                                        // only pass 3 prefixes requests with '!'; with 0 retries
                                        // no pass does.
                                        if (PollingHalted) break;
                                        //Force broadcast on last pass
                                        identifySpw = (_pollingRetries > 0 && _pollingRetries == retryPass) ? CreateIdentifyByAddressSpecifier(addr, true) : CreateIdentifyByAddressSpecifier(addr);

                                        // Progress is announced before the request is sent, so
                                        // listeners see each address as it starts.
                                        HartPollingInfo pollingInfo = new HartPollingInfo(addr);
                                        OnCurrentPollingInfo(pollingInfo);
                                        _currentPollingAddress = addr;
                                        IdentifyDevice(identifySpw, ref foundDevices);
                                    }
                                    // Also stops the remaining passes, so a halt ends the whole
                                    // address poll.
                                    if (PollingHalted) break;
                                }
                                break;
                            }
                        // The single-request types ignore both the retry count and the halt flag.
                        case HartPollingType.ByLongTag:
                            identifySpw = CreateIdentifyByLongTagSpecifier(pollingSpw.PollingValue);
                            IdentifyDevice(identifySpw, ref foundDevices);
                            break;
                        case HartPollingType.ByTag:
                            identifySpw = CreateIdentifyByTagSpecifier(pollingSpw.PollingValue);
                            IdentifyDevice(identifySpw, ref foundDevices);
                            break;
                        case HartPollingType.ByUniqueId:
                            identifySpw = CreateIdentifyByUniqueIdSpecifier(pollingSpw.PollingValue);
                            IdentifyDevice(identifySpw, ref foundDevices);
                            break;
                    }

                    // A CommunicationManager success with the flag set to true is reported only
                    // when at least one device answered; an empty result reports a common success
                    // code with the flag false.
                    if (foundDevices.Count > 0)
                        status = new Status(StatusCodes.CommunicationManagerStatus.Success, StatusType.Information, true);
                    else
                        status = new Status(StatusCodes.CommonStatus.Success, StatusType.Information, false);
                    pollingResult = new HartPollingResult(foundDevices, status);
                }
                catch (StatusException statusEx)
                {
                    pollingResult = new HartPollingResult(foundDevices, statusEx.Status);
                    LogEntry logEntry = new LogEntry("Device polling failed with StatusException.", new List<string> { "Avenger", "Hart Polling Service" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", statusEx.Status);
                    logEntry.ExtendedProperties.Add("Exception", statusEx);
                    _eventLogger.Log(logEntry);
                }
                catch (Exception ex)
                {
                    // Any other exception is reported as a general error, together with the
                    // devices found so far.
                    status = new Status(StatusCodes.CommunicationManagerStatus.GeneralError, StatusType.Information, false);
                    pollingResult = new HartPollingResult(foundDevices, status);
                    LogEntry logEntry = new LogEntry("Device polling failed with Exception.", new List<string> { "Avenger", "Hart Polling Service" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", pollingResult.Status);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _eventLogger.Log(logEntry);
                }
                Trace.WriteLine(string.Format("HART Polling Service - Polling Completed - ET {0}ms",Environment.TickCount - startTicks));

                // The flag is cleared before the completion event is queued, so a handler can
                // start a new poll without being refused.
                PollingInProgress = false;
                OnPollingCompleted(pollingResult);
            }, pollingSpec);
            // If the job could not be queued, the flag claimed above is released so that later
            // calls are not rejected.
            if (!queued) PollingInProgress = false;
            return queued;
        }

        /// <summary>
        /// Example: with addresses 1, 2, 3 listed and a device found at 2, the list becomes 1, 3;
        /// each found device removes one matching entry.
        /// </summary>
        private void UpdatePollingBasedOnFound(ref List<HartDeviceInformation> foundDevices, ref List<uint> pollingAddressSet)
        {
            foreach (HartDeviceInformation deviceInfo in foundDevices)
            {
                if (pollingAddressSet.Contains(deviceInfo.PollingAddress))
                {
                    pollingAddressSet.Remove(deviceInfo.PollingAddress);
                }
            }
        }

        /// <summary>
        /// The identify value is the long-tag prefix from AvengerHartMessageBuilder followed by the
        /// tag text, unchanged.
        /// </summary>
        private IdentifyDeviceSpecifier CreateIdentifyByLongTagSpecifier(string pollingValue)
        {
            if (pollingValue == null) throw new ArgumentNullException("pollingValue");

            string identifyValue = String.Format("{0}{1}", AvengerHartMessageBuilder.IdentifyByLongTag, pollingValue);
            IdentifyDeviceSpecifier identifySpec = new IdentifyDeviceSpecifier(_config.HsiInstanceSpec.HsiSid, identifyValue, _callContext);
            return identifySpec;            
        }

        /// <summary>
        /// Same layout as the long-tag builder, using the unique-id prefix instead.
        /// </summary>
        private IdentifyDeviceSpecifier CreateIdentifyByUniqueIdSpecifier(string pollingValue)
        {
            if (pollingValue == null) throw new ArgumentNullException("pollingValue");

            string identifyValue = String.Format("{0}{1}", AvengerHartMessageBuilder.IdentifyByUniqueId, pollingValue);
            IdentifyDeviceSpecifier identifySpec = new IdentifyDeviceSpecifier(_config.HsiInstanceSpec.HsiSid, identifyValue, _callContext);
            return identifySpec;
        }

        /// <summary>
        /// Same layout as the long-tag builder, using the short-tag prefix instead.
        /// </summary>
        private IdentifyDeviceSpecifier CreateIdentifyByTagSpecifier(string pollingValue)
        {
            if (pollingValue == null) throw new ArgumentNullException("pollingValue");

            string identifyValue = String.Format("{0}{1}", AvengerHartMessageBuilder.IdentifyByTag, pollingValue);
            IdentifyDeviceSpecifier identifySpec = new IdentifyDeviceSpecifier(_config.HsiInstanceSpec.HsiSid, identifyValue, _callContext);
            return identifySpec;
        }

        /// <summary>
        /// The address is written in decimal, with a leading '!' when forceShoutDef is set, so 7
        /// gives "7" or "!7". Addresses above 63 throw before any specifier is built.
        /// </summary>
        private IdentifyDeviceSpecifier CreateIdentifyByAddressSpecifier(uint pollingAddr, bool forceShoutDef=false)
        {
            if (!ValidPollingAddress(pollingAddr))
            {
                throw new ArgumentOutOfRangeException("pollingAddr");
            }
            string identifyValue = String.Format("{0}{1}",forceShoutDef?"!":"", pollingAddr.ToString("D"));
            IdentifyDeviceSpecifier identifySpec = new IdentifyDeviceSpecifier(_config.HsiInstanceSpec.HsiSid, identifyValue, _callContext);
            return identifySpec;
        }

        /// <summary>
        /// Accepts comma-separated single addresses and start-end ranges, ignoring spaces. Example:
        /// "0, 3-5" becomes "0,3-5", splits into "0" and "3-5" and yields 0, 3, 4, 5. Order is kept
        /// and duplicates are not removed.
        /// </summary>
        private List<uint> ParsePollingAddresses(string pollingValue)
        {
            if (pollingValue == null) throw new ArgumentNullException("pollingValue");

            List<uint> pollingAddresses = new List<uint>();
            try
            {
                int separatorIndex;
                //Remove all Spaces
                while ((separatorIndex = pollingValue.IndexOf(' ')) != -1)
                {
                    pollingValue = pollingValue.Remove(separatorIndex, 1);
                }
                //Seperate values at commas
                string[] pollingValues = pollingValue.Split(new char[] { ',' } );

                foreach (string part in pollingValues)
                {
                    uint parsedValue;

                    // Range ends go through Convert.ToUInt16, so text that is not a number, is
                    // negative or exceeds 65535 throws here and is wrapped below.
                    if ((separatorIndex = part.IndexOf('-')) != -1)//range
                    {
                        uint startAddr = Convert.ToUInt16(part.Substring(0, separatorIndex));
                        uint endAddr = Convert.ToUInt16(part.Substring(separatorIndex + 1));

                        // A range needs its start strictly below its end, so both "5-5" and "6-2"
                        // are rejected.
                        if (startAddr < endAddr)
                        {
                            for (parsedValue = startAddr; parsedValue <= endAddr; parsedValue++)
                            {
                                pollingAddresses.Add(parsedValue);
                            }
                        }
                        else
                        {
                            string msg = string.Format("Invalid polling address range. Starting {0} Ending {1}", startAddr, endAddr);
                            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.GeneralError, StatusType.Information, false), msg);
                        }
                    }
                    else//addr
                    {
                        // An empty part, such as one left by a trailing comma, fails conversion
                        // and ends the whole parse.
                        parsedValue = Convert.ToUInt16(part);
                        if (ValidPollingAddress(parsedValue))
                        {
                            pollingAddresses.Add(parsedValue);
                        }
                        else
                        {
                            string msg = string.Format("Invalid polling address {0}", parsedValue);
                            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.GeneralError, StatusType.Information, false), msg);
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Every failure, including the StatusExceptions thrown above, is rewrapped as a
                // general-error StatusException with the original as its inner exception, so the
                // caller deals with one exception type.
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.GeneralError, StatusType.Information, false), "Exception while parsing addresses to poll.", ex);
            }
            return pollingAddresses;
        }

        private static bool ValidPollingAddress(uint pollingAddress)
        {
            return pollingAddress <= MaxPollingAddress;
        }

        /// <summary>
        /// Begin is followed at once by End, which waits for the outcome, so each identify request
        /// finishes before the next is sent. The callback does nothing because the result is taken
        /// from End.
        /// </summary>
        private void IdentifyDevice(IdentifyDeviceSpecifier identifySpec, ref List<HartDeviceInformation> foundDevices)
        {
            AsyncCallback callback = (o) => { };
            IAsyncResult asyncResult = _communicationManager.BeginIdentifyDevice(identifySpec, callback, _communicationManager);

            IdentifyDeviceResult identifyResult = _communicationManager.EndIdentifyDevice(asyncResult);

            if (asyncResult.IsCompleted)
            {
                // A completed call that returned no result throws an ArgumentNullException, which
                // the polling job reports as a general error.
                if (identifyResult == null)
                    throw new ArgumentNullException("identifyResult");

                if (identifyResult.Status.IsSuccessful)
                {
                    // The device is recorded with _currentPollingAddress, which the address loop
                    // sets before each call.
                    foundDevices.Add(new HartDeviceInformation(identifyResult.DeviceInformation, _currentPollingAddress));
                    // The event carries the list of all devices found so far, not only the new
                    // one.
                    HartPollingResult pollingResult = new HartPollingResult(foundDevices, new Status(StatusCodes.CommunicationManagerStatus.Success, StatusType.Information, true));
                    OnNewDeviceFound(pollingResult);
                }
            }
        }

        /// <summary>
        /// Only sets a flag; polling stops at the next address check. A call made while nothing is
        /// running changes nothing.
        /// </summary>
        public void HaltPolling()
        {
            if (IsPollingInProgress())
            {
                Trace.WriteLine("HART Polling Service is stopping.");
                PollingHalted = true;
            }
        }

        public bool IsPollingInProgress()
        {
            return PollingInProgress;
        }       

        /// <summary>
        /// The handler list is copied to a local before the null check, so an unsubscribe between
        /// the check and the call cannot null it. Handlers run on a pool thread so they do not
        /// stall polling, which means events may arrive out of order.
        /// </summary>
        public void OnPollingCompleted(HartPollingResult pollingResult)
        {
            EventHandler<HartPollingResult> evtPollingComplete = PollingCompleted;
            if (evtPollingComplete != null)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    evtPollingComplete(this, pollingResult);
                }, pollingResult);
            }
        }

        /// <summary>
        /// Raised the same way as completion: a local copy is taken, then the handlers are invoked
        /// on a pool thread.
        /// </summary>
        public void OnCurrentPollingInfo(HartPollingInfo pollingInfo)
        {
            EventHandler<HartPollingInfo> evtCurrentPollingInfo = CurrentPollingInfo;
            if (evtCurrentPollingInfo != null)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    evtCurrentPollingInfo(this, pollingInfo);
                }, pollingInfo);
            }
        }

        /// <summary>
        /// Raised the same way as completion: a local copy is taken, then the handlers are invoked
        /// on a pool thread.
        /// </summary>
        public void OnNewDeviceFound(HartPollingResult pollingResult)
        {
            EventHandler<HartPollingResult> evtNewDeviceFound = NewDeviceFound;
            if (evtNewDeviceFound != null)
            {
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    evtNewDeviceFound(this, pollingResult);
                }, pollingResult);
            }
        }
    }
}
