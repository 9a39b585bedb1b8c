using Velledex.CdbServices.CdbHrdwInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        /// <summary>
        /// A process-wide singleton that caches the two terminal temperatures and marks them stale
        /// on a fixed timer, so the hardware is queried at most once per period.
        /// </summary>
        public sealed class TempMeasManager
        {
            /////////////////////////
            // Member Variables /////
            /////////////////////////
            // Fields
            private static System.Timers.Timer _Timer;
            private const int defaultTempUpdateRate_Sec = 5;
            public class TempMeasured
            {
                private bool _bIsStale;
                private float _Temp;

                public TempMeasured(IDiagnostics.EAdcId eAdcId)
                {
                    // Starts stale, so the first UpdateTempIfOld always queries the hardware. The
                    // ADC id argument is not stored.
                    _bIsStale = true;
                }

                public float Temp
                {
                    get { return _Temp; }
                    set
                    {
                        _Temp = value;
                        // Any assigned value counts as fresh until the next timer tick.
                        _bIsStale = false;
                    }
                }

                public void MarkStale()
                {
                    _bIsStale = true;
                }

                public bool IsStale()
                {
                    return _bIsStale;
                }
            }

            public TempMeasured HartTermTemp;
            public TempMeasured mATermTemp;
            public static byte LegacyTempMeasIndex = 0;   // Reference to hart Temp
            public static byte LoopSsenseLoMeasIndex = 1;   // Reference to mA Temp (loop sense lo)

            private IHrdwCfg.ITemperature _cdbTemperature;
            private static TempMeasManager _mInstance;
            private static readonly object MApiManagerLock = new object();
            /// <summary>
            /// Invoke single instance of this singleton class in thread safe manner
            /// </summary>
            /// <param name="TempUpdateRate_Sec">Indicates when change temperature cofiguration request needs to be send to obtain latest temperature</param>
            /// <returns></returns>
            public static TempMeasManager InvokeSingleInstance(int TempUpdateRate_Sec = defaultTempUpdateRate_Sec)
            {
                lock (MApiManagerLock)
                {
                    // The rate argument takes effect only on the first call; later calls return
                    // the existing instance whatever rate they pass.
                    return _mInstance ?? (_mInstance = new TempMeasManager(TempUpdateRate_Sec));
                }
            }

            /// <summary>
            /// Initializes TempMeasManger singlton
            /// </summary>
            /// <param name="TempMeasTargetRate_Sec">Indicates when change temperature cofiguration request needs to be send to obtain latest temperature</param>
            private TempMeasManager(int TempMeasTargetRate_Sec)
            {
                // Example: the default of 5 s becomes a 5000 ms timer interval.
                int TempMeasTargetRate_ms = TempMeasTargetRate_Sec * 1000;

                HartTermTemp = new TempMeasManager.TempMeasured(IDiagnostics.EAdcId.HART_TERM_TEMP);
                mATermTemp = new TempMeasManager.TempMeasured(IDiagnostics.EAdcId.MA_TERM_TEMP);
                
                // Set Temperature ADC ID to HART TERM in Temp Manager constructor
                _cdbTemperature = new HrdwCfg.Temperature(IDiagnostics.EAdcId.HART_TERM_TEMP);
                
                // Create a Timer with the requested interval.
                _Timer = new System.Timers.Timer(TempMeasTargetRate_ms);
                // Hook up the Elapsed event for the timer.
                _Timer.Elapsed += OnTimedEvent;
                // AutoReset makes the timer fire every period rather than once.
                _Timer.AutoReset = true;
                _Timer.Enabled = true;
            }

            /// <summary>
            /// Sends a measurement only when the cached value is stale; the result arrives later
            /// through the callback, so reading GetTemp straight after this call can still return
            /// the old value.
            /// </summary>
            public void UpdateTempIfOld(IDiagnostics.EAdcId eAdcId)
            {
                EStatus status;

                // Any id other than HART_TERM_TEMP is treated as the mA terminal.
                TempMeasured tempMeasured = ((eAdcId == IDiagnostics.EAdcId.HART_TERM_TEMP) ? HartTermTemp : mATermTemp);
                
                if (tempMeasured.IsStale())
                {
                    if (eAdcId == IDiagnostics.EAdcId.HART_TERM_TEMP)
                    {
                        // One request object serves both ADCs; its id is switched before each
                        // send, which is why each ADC has its own callback.
                        _cdbTemperature.m_AdcId = IDiagnostics.EAdcId.HART_TERM_TEMP;
                        status = ((ICdbApi) _cdbTemperature).Send(CdbTempMeas_HartTermCallback);
                    }
                    else
                    {
                        _cdbTemperature.m_AdcId = IDiagnostics.EAdcId.MA_TERM_TEMP;
                        status = ((ICdbApi) _cdbTemperature).Send(CdbTempMeas_mATermCallback);
                    }
                }
            }

            public float GetTemp(IDiagnostics.EAdcId eAdcId)
            {
                TempMeasured tempMeasured = ((eAdcId == IDiagnostics.EAdcId.HART_TERM_TEMP) ? HartTermTemp : mATermTemp);

                // Returns the cached value even while stale, and 0 if no measurement has ever
                // succeeded.
                return tempMeasured.Temp;
            }

            ~TempMeasManager()
            {
                _Timer.Stop();
                _Timer.Dispose();
            }

            private void CdbTempMeas_HartTermCallback(EStatus status)
            {
                if (status == EStatus.SUCCESS)
                {
                    // Update peviously received global temperature when no failure
                    HartTermTemp.Temp = _cdbTemperature.m_Temperature;
                }
            }

            private void CdbTempMeas_mATermCallback(EStatus status)
            {
                if (status == EStatus.SUCCESS)
                {
                    // Update peviously received global temperature when no failure
                    mATermTemp.Temp = _cdbTemperature.m_Temperature;
                }
            }

            /// <summary>
            /// Static handler; it resolves the singleton again, and if no instance exists yet this
            /// call would create one.
            /// </summary>
            private static void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
            {
                TempMeasManager.InvokeSingleInstance().HartTermTemp.MarkStale();
                TempMeasManager.InvokeSingleInstance().mATermTemp.MarkStale();
            }
        }
    }
}
