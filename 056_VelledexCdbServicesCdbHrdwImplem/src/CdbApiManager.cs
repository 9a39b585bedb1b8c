/*
 * Manages one shared CDB device manager. On non-Windows hosts it claims libgpiod output lines for
 * power and reset and reads system information over I2C to set the hardware version and board
 * flags. All of this lives in static fields guarded by one lock. Initialize hooks serial-link and
 * status events to handlers that reset mode, hardware selection and pot values, installs the
 * transmit delegate and rebuilds the 256-slot acknowledgement table. A request calls
 * SyncConfirmation.Send to take a message ID and park a weak reference in that table. A
 * confirmation or timer timeout then resumes either a blocked caller or an asynchronous delegate
 * and frees the slot for reuse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using Velledex.CdbServices.CdbHrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwInterfaces.IHrdwCfg;
using static Velledex.CdbServices.CdbHrdwInterfaces.IHrdwStatus;
using Velledex.CdbServices.LibSystemMxInterfaces;
using Velledex.CdbServices.LibSystemMxImplementation;
using Velledex.CdbServices.SerialCommInterfaces;
using Velledex.Orthrus.Logger;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
	/// <summary>
	/// The CdbApiManager class is the API for all interface to CDB HARDWARE device.
	/// </summary>
	public sealed partial class CdbApiManager
	{
		#region Private Variables

		/// <summary>
		/// Built lazily by InvokeSingleInstance and cleared by Uninitialize. IsInitialized requires
		/// it together with a transmit delegate, and the finalizer releases GPIO handles only while
		/// it is null.
		/// </summary>
		private static CdbApiManager _mInstance = null;
		/// <summary>
		/// Serial client whose link events are subscribed in Initialize and unsubscribed in
		/// Uninitialize.
		/// </summary>
		private static IScClient _miScClient;
		/// <summary>
		/// Recreated on every Initialize, then disposed and unsubscribed in Uninitialize.
		/// </summary>
		private static IHrdwStatus.ICdbStatus _miCdbStatus = null;
		/// <summary>
		/// Set by the constructor. When true, GPIO acquisition and LibSystemMx are skipped, battery
		/// reads 100 and GetSystemInfo takes its failure branch.
		/// </summary>
		public static bool bIsWindows;

		#endregion

		#region DLLImport functions

		/// <summary>
		/// Native libgpiod bindings. The code below treats a zero IntPtr as a failed open or lookup
		/// and a non-zero int as a failed request or set.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern IntPtr gpiod_chip_open([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string path);
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern void gpiod_chip_close(IntPtr chip);
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern IntPtr gpiod_chip_get_line(IntPtr chip, uint offset);
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern int gpiod_line_set_value(IntPtr line, int value);
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern int gpiod_line_request_input(IntPtr line, string consumerName);
		[System.Runtime.InteropServices.DllImport("libgpiod.so")]
		public static extern int gpiod_line_request_output(IntPtr line, string consumerName, int defaultVal);
		private static IntPtr m_pGpioCdbPwr;
		private static IntPtr m_pGpioCdbReset;
		/// <summary>
		/// Line offsets used by the acquire helpers: the power line on gpiochip0 and the reset line
		/// on gpiochip1.
		/// </summary>
		private const uint CDB_PWR = 18;
		private const uint CDB_RESET = 19;
		private static IntPtr m_pGpioLineCdbPwr;
		private static IntPtr m_pGpioLineCdbReset;
		/// <summary>
		/// Ownership flags hold the acquire results; a line is only requested again while its flag
		/// is false.
		/// </summary>
		private static bool m_bIsGpioLineCdbPwrOwned;
		private static bool m_bIsGpioLineCdbResetOwned;

		// As the implementation of the library depends upon the operating system,
		// Following c# interface is defined to invoke the LibSystemMx interface methods.
		private static ILibSystemMx _mLibSystemMx = null;

		#endregion

		#region Members and Properties for Locking

		/// <summary>
		/// Reset to NONE on Initialize, Uninitialize, any link change and certain status
		/// indications.
		/// </summary>
		private static EMode _mCurrentMode = EMode.NONE;
		private static EHrdwSel _mCurrentHrdwSel = EHrdwSel.NONE;

		/// <summary>
		/// The current ammeter pot value is restored to this default, 128, on Initialize,
		/// Uninitialize and every link established or broken event.
		/// </summary>
		private static byte _mDefaultAmmeterPotValue = 128;
		private static byte _mCurrentAmmeterPotValue = _mDefaultAmmeterPotValue;
		internal static byte DefaultAmmeterPotValue
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mDefaultAmmeterPotValue;
				}
			}
			private set
			{
				lock (MApiManagerLock)
				{
					_mDefaultAmmeterPotValue = value;
				}
			}
		}

		/// <summary>
		/// Same restore rule as the ammeter pot, with a default of 0.
		/// </summary>
		private static byte _mDefaultDacPotValue = 0;
		private static byte _mCurrentDacPotValue = _mDefaultDacPotValue;
		internal static byte DefaultDacPotValue
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mDefaultDacPotValue;
				}
			}
			private set
			{
				lock (MApiManagerLock)
				{
					_mDefaultDacPotValue = value;
				}
			}
		}

		// Object that must be locked when accessing the related API manager state.
		private static readonly object MApiManagerLock = new object();

		// Application specific Logger.
		private static IOrthrusLogger _mLogger = null;
		/// <summary>
		/// Log compares with &gt;=, so an entry is written only when this level is at or above the
		/// message's verbosity in enum order.
		/// </summary>
		private static EVerbosity _mVerbosityLevel = EVerbosity.NONE;

		// Boolean variable to indicate that HART is not using Power Supply FF Card measurement circuit, functionality.
		private static bool _mHartPsCurrentMeasProhibited = false;


		// Boolean variable to indicate that both CDB boards i.e. Trex & HART are present in the system.
		// This is updated by system info.
		// By default it is false, This is updated to true as per system info response.
		private static bool _mBothCdbBoardsPresent = false;

		// Hardware major version is a single byte representing the major version
		// of the current CDB Hardware.
		// This is updated/loaded by system info.
		// By default it is Zero, Loaded by system info response.
		private static byte _mHardwareMajorVersion = 0;
		public static byte GetHardwareMajorVersion
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mHardwareMajorVersion;
				}
			}
		}
		/// <summary>
		/// A write-only companion to GetHardwareMajorVersion; it can overwrite what GetSystemInfo
		/// loaded.
		/// </summary>
		public static byte SetHardwareMajorVersion
		{
			set
			{
				lock (MApiManagerLock)
				{
					_mHardwareMajorVersion = value;
				}
			}
		}

		// Hardware minor version is a single byte representing the minor version
		// of the current CDB Hardware.
		// This is updated/loaded by system info.
		// By default it is Zero, Loaded by system info response.
		private static byte _mHardwareMinorVersion = 0;
		public static byte GetHardwareMinorVersion
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mHardwareMinorVersion;
				}
			}
		}
		public static byte SetHardwareMinorVersion
		{
			set
			{
				lock (MApiManagerLock)
				{
					_mHardwareMinorVersion = value;
				}
			}
		}

		// Hardware build number is a single byte representing the build number
		// of the current CDB Hardware.
		// This is updated/loaded by system info.
		// By default it is Zero, Loaded by system info response.
		private static byte _mHardwareBuildNumber = 0;
		public static byte GetHardwareBuildNumber
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mHardwareBuildNumber;
				}
			}
		}
		public static byte SetHardwareBuildNumber
		{
			set
			{
				lock (MApiManagerLock)
				{
					_mHardwareBuildNumber = value;
				}
			}
		}

		// Boolean variable to indicate if high accuracy checks are required 
		// during measurement/source.
		private static bool _mHighAccuracyChecks = true;

		// Boolean variable to indicate if in characterized mode.
		private static bool _mInCharacterizedMode = false;

		// Boolean variable to indicate if in calibration mode.
		private static bool _mInCalibrationMode = false;

		// Trex FF channel own address.
		private static byte _mTrexFfAddress = 0x00;

		#endregion

		#region Sequence ID Generator

		// CDB Request and Response messages' ID Generator.
		private class CMessageIdGenerator
		{
			/// <summary>
			/// A byte counter, so incrementing past 255 wraps to 0.
			/// </summary>
			private byte _mMessageIdNumber = 0;

			/// <summary>
			/// Example: at 255 the increment wraps to 0 and is bumped to 1, so IDs cycle through
			/// 1..255 and slot 0 of the acknowledgement table is never handed out.
			/// </summary>
			public byte Generate()
			{
				byte lUniqueId;

				lock (MApiManagerLock)
				{
					// ID byte value zero is not used,
					// Because this will also be used as ACK byte value.
					// Hence Zero will never be used for 'IdGenerator' and no 'acknList' will be
					// put at index Zero.
					_mMessageIdNumber++;
					if (_mMessageIdNumber == 0) _mMessageIdNumber++;
					lUniqueId = _mMessageIdNumber;
				}
				Log("Generated Unique Message ID: " + lUniqueId.ToString(), null, 
					TraceEventType.Information, EVerbosity.EVENTS);
				return lUniqueId;
			}

			/// <summary>
			/// Setting 0 makes the next Generate return 1.
			/// </summary>
			public void Reset()
			{
				// Not required to reset acknList as no one is in waiting for 'ack'.
				Log("Resetting Unique Message ID", null, TraceEventType.Information, EVerbosity.EVENTS);
				lock (MApiManagerLock)
				{
					_mMessageIdNumber = 0;
				}
			}
		}

		// Maximum Limit for Id.
		private const int IdLimit = 255;
		private const int UploadReqsBolckingTimeout = 15000;
		// Unique Id Generator for all types of transmission requests
		private static readonly CMessageIdGenerator MIdGenerator = new CMessageIdGenerator();

		// Representative of acknowledge/response.
		internal class IdAckn
		{
			/// <summary>
			/// A weak reference lets the table point at a pending request without keeping it alive;
			/// IsAlive false means the slot is free or its listener was collected.
			/// </summary>
			private WeakReference _mWeakreference = null;

			public IdAckn()
			{
				// Starts with a null target so Send's Target check sees a fresh slot as free.
				_mWeakreference = new WeakReference(null);
			}

			/// <summary>
			/// Callers swap in a whole new WeakReference rather than changing Target, and each swap
			/// is done under the manager lock.
			/// </summary>
			public WeakReference reference
			{
				get {  lock (MApiManagerLock) { return _mWeakreference; } }
				set {  lock (MApiManagerLock) { _mWeakreference = value;} }
			}
		}
		/// <summary>
		/// Indexed directly by the byte message ID. Initialize fills all 256 entries, 0 through
		/// IdLimit.
		/// </summary>
		internal static IdAckn[] m_IdAcknList = new IdAckn[256];

		#endregion //Sequence ID

		#region Characterized (Look Up Table Data)

		// Boolean variable to indicate CIM is required to
		// update the noise correction factor.
		private static bool _mUpdateRequiredForNoiseCorrectionFactor = true;

		// Data structure for retrieved characterized data.
		private static CRetrievedCharacterizedData _mLatestCharacterizationData = new CRetrievedCharacterizedData();

		#endregion Characterized Them Data

		#region Restart control

		/// <summary>
		/// Returns 0 only when both the low and the high write succeed, otherwise 1. If the
		/// constructor failed to claim the power line, it tries again here. The whole power cycle
		/// runs under the manager lock, so every locked accessor waits at least 100 ms.
		/// </summary>
		public uint RestartCdbAndroid()
		{
			uint status = 1;
					lock (MApiManagerLock) {
					 if(!m_bIsGpioLineCdbPwrOwned){
						m_bIsGpioLineCdbPwrOwned = AcquireGpioLineCdbPwr();
						}
						if(m_bIsGpioLineCdbPwrOwned){
						// Drives power low, waits 100 ms, then drives it high again.
						int powerOffResult = gpiod_line_set_value(m_pGpioLineCdbPwr, 0);
						Thread.Sleep(100);
						int powerOnResult = gpiod_line_set_value(m_pGpioLineCdbPwr, 1);
						if((powerOffResult == 0) && (powerOnResult == 0)) {
							status = 0;
						}
					}
     			 }
				 return status;
		}

		#endregion Restart control

		#region Private Helper Function

		// Constructor.
		private CdbApiManager()
		{

			// Private, so only InvokeSingleInstance creates instances; this runs inside that
			// getter's lock.
			bIsWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
			
			if(!bIsWindows)
			{
				// If a claim fails its flag stays false. RestartCdbAndroid retries only the power
				// line.
				_mLibSystemMx = LibSystemMx.InvokeSingleInstance;				if(!m_bIsGpioLineCdbPwrOwned) m_bIsGpioLineCdbPwrOwned = AcquireGpioLineCdbPwr();
	    		if(!m_bIsGpioLineCdbResetOwned) m_bIsGpioLineCdbResetOwned = AcquireGpioLineCdbReset();
			}
		}
		/// <summary>
		/// Opens gpiochip0, takes line CDB_PWR, requests it as an output defaulting to 1, then
		/// explicitly drives it to 1. Any failing step returns false immediately.
		/// </summary>
		private static bool AcquireGpioLineCdbPwr(){
			String GPIO_CHIP_PATH = "/dev/gpiochip" + 0.ToString();
			m_pGpioCdbPwr = gpiod_chip_open(GPIO_CHIP_PATH);
			if(m_pGpioCdbPwr == IntPtr.Zero)
			{
				return false;
			}
			m_pGpioLineCdbPwr = gpiod_chip_get_line(m_pGpioCdbPwr, CDB_PWR);
			if(m_pGpioLineCdbPwr == IntPtr.Zero)
			{
				return false;
			}
			string consumerNamePwr = "CDB Power";
			if(gpiod_line_request_output(m_pGpioLineCdbPwr, consumerNamePwr, 1) != 0) // Else declare as output and active high, initial was 0
			{
				return false;
			}
			if (gpiod_line_set_value(m_pGpioLineCdbPwr, 1) != 0) // set high
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Same sequence on gpiochip1 for CDB_RESET, but with no separate set after the output
		/// request.
		/// </summary>
		private static bool AcquireGpioLineCdbReset(){
			String GPIO_CHIP_PATH = "/dev/gpiochip" + 1.ToString();
			m_pGpioCdbReset = gpiod_chip_open(GPIO_CHIP_PATH);
			if(m_pGpioCdbReset == IntPtr.Zero)
			{
				return false;
			}
			m_pGpioLineCdbReset = gpiod_chip_get_line(m_pGpioCdbReset, CDB_RESET);
			if(m_pGpioLineCdbReset == IntPtr.Zero)
			{
				return false;
			}
			string consumerNameReset = "CDB Reset";
			if(gpiod_line_request_output(m_pGpioLineCdbReset, consumerNameReset, 1) != (int)0) // Else declare as output and active high, initial was 0
			{
				return false;
			}
			return true;
		}

		// Destructor:
		~CdbApiManager()
		{
			// Closes both chip handles and clears the line pointers and ownership flags. A manager
			// created later then claims the lines again in its constructor.
			lock (MApiManagerLock)
			{
				// The handles are shared, so they stay open while a live manager exists.
				if (_mInstance != null) return;
				if(m_pGpioCdbPwr != IntPtr.Zero) gpiod_chip_close(m_pGpioCdbPwr);
				if(m_pGpioCdbReset != IntPtr.Zero) gpiod_chip_close(m_pGpioCdbReset);
				m_pGpioCdbPwr = IntPtr.Zero;
				m_pGpioCdbReset = IntPtr.Zero;
				m_pGpioLineCdbPwr = IntPtr.Zero;
				m_pGpioLineCdbReset = IntPtr.Zero;
				m_bIsGpioLineCdbPwrOwned = false;
				m_bIsGpioLineCdbResetOwned = false;
			}
		}

		/// <summary>
		/// A null logger keeps the current one, while the verbosity is always replaced.
		/// </summary>
		public static void SetLogger
			(
				CdbHrdwInterfaces.EVerbosity verbosity,
				IOrthrusLogger logger = null
			)
		{
			if (logger != null)
			{
				_mLogger = logger;
			}
			_mVerbosityLevel = verbosity;
        }

		public static CdbApiManager InvokeSingleInstance
		{
			get
			{
				lock (MApiManagerLock)
				{
					// The first access constructs the manager, including GPIO claims, while
					// holding the lock. Later accesses return the same object until Uninitialize
					// clears it.
					return _mInstance ?? (_mInstance = new CdbApiManager());
				}
			}
		}

		[Obsolete("This method is deprecated. RestartCdbAndroid should be used instead.")]
		public static void RestartCdb()
		{
			// Always throws, whatever the state.
			throw new NotImplementedException(String.Concat("CdbApiManager::RestartCdb not implemented"));
        }

		/// <summary>
		/// Swaps in the new delegate and returns the old one. Passing null, as Uninitialize does,
		/// makes IsInitialized false.
		/// </summary>
		public CdbApiManager.DelegateTransmitRequesterType SetTransmitInterface(CdbApiManager.DelegateTransmitRequesterType delNewTransmitRequester)
		{
			CdbApiManager.DelegateTransmitRequesterType lDelPreviousTransmitRequester;
			lock (MApiManagerLock)
			{
				lDelPreviousTransmitRequester = _mDelTransmitRequester;
				_mDelTransmitRequester = delNewTransmitRequester;
			}

			Log("Transmit Interface Set", null, TraceEventType.Information, EVerbosity.EVENTS);
			return lDelPreviousTransmitRequester;
		}

		//Declare a delegate that is called by the CDB graybox interface
		//class to request a transmission to a monitored device.
		private static CdbApiManager.DelegateTransmitRequesterType _mDelTransmitRequester = null;

		// Flag to indicate whether the CDB is an Orthrus CDB.
		// This is updated by system info.
		private static bool _mOrthrusCdb = false;
        /// <summary>
        /// Set by GetSystemInfo only when the read succeeds; a failed read leaves the previous
        /// value.
        /// </summary>
        public static bool IsOrthrusCdb
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mOrthrusCdb; 
				}
			}
		}

		public static bool IsBothCdbBoardsPresent
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mBothCdbBoardsPresent;
				}
			}
		}

		public static bool IsHartPsCurrentMeasProhibited
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mHartPsCurrentMeasProhibited;
				}
			}
		}

		public static bool IsHighAccuracyChecksRequired
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mHighAccuracyChecks;
				}
			}
		}

		/// <summary>
		/// Mirrors IsOrthrusCdb, as does Is1KOhmLoopResistorSupported.
		/// </summary>
		public static bool IsHighAccMeasAndSrcSupported
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mOrthrusCdb;
				}
			}
		}

		/// <summary>
		/// Always false, regardless of hardware.
		/// </summary>
		public static bool IsHighAccVoltageMeasSupported
		{
			get
			{
				lock (MApiManagerLock)
				{
					return false;
				}
			}
		}

		public static bool Is1KOhmLoopResistorSupported
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mOrthrusCdb;
				}
			}
		}

		public static bool IsCharacterizedMode
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mInCharacterizedMode;
				}
			}
		}
		
		public static bool IsCalibrationMode
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mInCalibrationMode;
				}
			}
		}

		/// <summary>
		/// Initialize resets this to 0x00.
		/// </summary>
		public byte OwnFfAddress
		{
			get
			{
				lock (MApiManagerLock)
				{
					return _mTrexFfAddress;
				}
			}
			set
			{
				lock (MApiManagerLock)
				{
					_mTrexFfAddress = value;
				}
			}
		}
		#endregion //ReadVariable

		#region Private Helper Functions

		private static bool IsChargerConnected()
		{
			// Always reports a connected charger.
			return true;
		}

		private static uint GetBatteryChargePercentage()
		{
			if(!bIsWindows)
			{
                // When the status or its percentage is null, 100 is reported.
                Battery battery = BatteryInfo.GetStatus();
                var batteryVal = (uint)(battery?.LifePercent ?? 100);

				return batteryVal;
			}
			else
			{
				return (uint)(100);
			}
		}

		/// <summary>
		/// Does nothing without a logger. Every entry carries the "CDB Hrdw:" tag plus the given
		/// properties and severity.
		/// </summary>
		internal static void Log
			(
				string message, 
				Dictionary<string, object> properties = null, 
				System.Diagnostics.TraceEventType severity = System.Diagnostics.TraceEventType.Information,
				EVerbosity verbosity = EVerbosity.TRACE_LEVEL_INFORMATION
			)
		{
			if (_mLogger != null)
			{
				if (_mVerbosityLevel >= verbosity)
				{
					var logEntry = new Velledex.Orthrus.Logger.LogComponents.OrthrusLogEntry
						(
							message,
							new List<string> { "CDB Hrdw:" },
							properties,
							severity
						);
					_mLogger.Log(logEntry);
				}
			}
		}

		/// <summary>
		/// Called from Initialize while the manager lock is held, so it writes the backing fields
		/// directly. Status starts at 1, so on Windows the failure branch always runs.
		/// </summary>
		private static void GetSystemInfo()
		{
			I2CSystemDataEx lSystemInfo = new I2CSystemDataEx();
			uint status = 1; // SW_ERROR;
			
			if (!bIsWindows)
			{
				status = _mLibSystemMx.I2CGetSystemInformationExMx(86, ref lSystemInfo); // 86: I2C_CDB_ADDRESS
			}
			// Module ID 7 or 23 marks both boards present, and only 23 marks an Orthrus CDB.
			// Version bytes are copied as received.
			if (status == 0)
			{
				//CDB 보드 체크 : CDB == 7,CDB_L == 23
				if ( ((byte)lSystemInfo.ModuleId == 7) || ((byte)lSystemInfo.ModuleId == 23))
				{
					_mBothCdbBoardsPresent = true;
				}
				else
				{
					_mBothCdbBoardsPresent = false;
				}
				// Check and Set Hardware Version and Build Number received in system info response.
				_mHardwareMajorVersion = lSystemInfo.HwMajorVersion;
				_mHardwareMinorVersion = lSystemInfo.HwMinorVersion;
				_mHardwareBuildNumber = lSystemInfo.HwBuildNumber;

				_mOrthrusCdb = (((byte)lSystemInfo.ModuleId == 23));
			}
			else
			{
				// Upon errors just set defaults.
				_mBothCdbBoardsPresent = true;
				// On failure the both-boards flag is forced true and the versions become 0, while
				// the Orthrus flag keeps its earlier value.
				_mHardwareMajorVersion = 0;
				_mHardwareMinorVersion = 0;
				_mHardwareBuildNumber = 0;
				Log("Error: IMX System Info retrieval failed", null,
					TraceEventType.Error, EVerbosity.TERSE);
			}
		}
		#endregion //Utilities

		#region Initialize/Uninitialize

		/// <summary>
		/// Order matters: hardware info and state resets first, then event wiring, config, logger,
		/// the transmit delegate, the ID reset, and finally a fresh acknowledgement table.
		/// Replacing the table drops references to pending requests, so their later resume finds
		/// the slot not alive. The opening Log call still uses whatever logger was set before.
		/// </summary>
		public void Initialize
			(
				IScClient iScClient,
				IOrthrusLogger logger = null,
				Dictionary<string, object> config = null,
				bool inCharacterizationMode = false
			)
		{
			Log("Initializing", null, TraceEventType.Information, EVerbosity.STEPS);
			lock (MApiManagerLock)
			{
				GetSystemInfo();
				_mHartPsCurrentMeasProhibited = false;
				_mUpdateRequiredForNoiseCorrectionFactor = false;
				_mCurrentMode = EMode.NONE;
				_mCurrentHrdwSel = EHrdwSel.NONE;
				_mCurrentAmmeterPotValue = _mDefaultAmmeterPotValue;
				_mCurrentDacPotValue = _mDefaultDacPotValue;
				_mTrexFfAddress = 0x00;
				_miCdbStatus = new Hardwarestatus.CdbStatus();
				// Removing the handler before adding it keeps exactly one subscription, even when
				// Initialize runs twice against the same client.
				_miCdbStatus.evStatusIndicationReceived -= new IHrdwStatus.StatusEventHandler(CdbStatusEventHandler);
				_miCdbStatus.evStatusIndicationReceived += new IHrdwStatus.StatusEventHandler(CdbStatusEventHandler);

				_miScClient = iScClient;
				_miScClient.EvLinkEstablished -= new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
				_miScClient.EvLinkEstablished += new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
				_miScClient.EvLinkBroken -= new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
				_miScClient.EvLinkBroken += new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
				
				// A missing key keeps strict checks on. A value that is not a bool throws on the
				// cast and also falls back to true.
				bool lUseStrictRangeChecks = true;
				try
				{
					if (config != null)
					{
						string key = "USE_STRICT_RANGE_CHECKS";
						if (config.ContainsKey(key))
						{
							lUseStrictRangeChecks = (bool)config[key];
						}
					}
				}
				catch (Exception)
				{
					lUseStrictRangeChecks = true;
				}
				_mHighAccuracyChecks = lUseStrictRangeChecks;

				// A missing key, or a value that cannot be unboxed to EVerbosity, leaves the level
				// at NONE.
				EVerbosity lLogVerbosity = EVerbosity.NONE;
				try
				{
					if (config != null)
					{
						string key = "VERBOSITY";
						if (config.ContainsKey(key))
						{
							lLogVerbosity = (EVerbosity)config[key];
						}
					}
				}
				catch (Exception)
				{
					lLogVerbosity = EVerbosity.NONE;
				}
				SetLogger(lLogVerbosity, logger);
				_mInCharacterizedMode = inCharacterizationMode;
				// The client's XmitReq becomes the transmit delegate, which IsInitialized checks.
				SetTransmitInterface(iScClient.XmitReq);
				MIdGenerator.Reset();
				// The <= bound fills 256 entries, one per possible byte ID.
				for (int i = 0; i <= IdLimit; i++)
				{
					m_IdAcknList[i] = new IdAckn();
				}
			}
		}

		/// <summary>
		/// Sets the calibration flag, then runs the common Initialize. The other overload leaves
		/// this flag at its previous value.
		/// </summary>
		public void Initialize
			(
				IScClient iScClient,
				bool inCalibrationMode,
				IOrthrusLogger logger = null,
				Dictionary<string, object> config = null,
				bool inCharacterizationMode = false
			)
		{
			_mInCalibrationMode = inCalibrationMode;
			Initialize(iScClient, logger, config, inCharacterizationMode);
		}

		/// <summary>
		/// Clears the singleton so the next InvokeSingleInstance builds a new manager. Expects
		/// Initialize to have run first, because _miCdbStatus is used without a null check.
		/// </summary>
		public void Uninitialize()
		{
			Log("Un-initializing", null, TraceEventType.Information, EVerbosity.STEPS);
			_mInstance = null;
			_mHartPsCurrentMeasProhibited = false;
			_mUpdateRequiredForNoiseCorrectionFactor = false;
			_mCurrentMode = EMode.NONE;
			_mCurrentHrdwSel = EHrdwSel.NONE;
			_mCurrentAmmeterPotValue = _mDefaultAmmeterPotValue;
			_mCurrentDacPotValue = _mDefaultDacPotValue;
			if (_miScClient != null)
			{
				_miScClient.EvLinkEstablished -= new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
				_miScClient.EvLinkBroken -= new EventHandler(CdbSerialCommEventLinkEstablishedOrBrokenEventHandler);
			}
			_miScClient = null;
			_miCdbStatus.evStatusIndicationReceived -= new IHrdwStatus.StatusEventHandler(CdbStatusEventHandler);
			((IDisposable)_miCdbStatus).Dispose();
			// A null transmit delegate makes IsInitialized false. Acknowledgement slots are left
			// as they are, but the ID counter restarts at 1.
			SetTransmitInterface(null);
			MIdGenerator.Reset();
		}
		#endregion //InitializeUninitialize

		#region Event Handlers

		/// <summary>
		/// Both the instance and the transmit delegate must be present.
		/// </summary>
		private static bool IsInitialized()
		{
			bool init = (_mInstance != null) && (_mDelTransmitRequester != null);
			return init;
		}
		/// <summary>
		/// Only these five statuses clear mode and hardware selection. Pot values are untouched,
		/// and every other status is ignored.
		/// </summary>
		private static void CdbStatusEventHandler(object myObject, IHrdwStatus.EvArgsCdbStatus myIndication)
		{
                if ((myIndication.m_Status == IHrdwStatus.ECdbStatus.CDB_STATUS_NOT_CONF) ||
                    (myIndication.m_Status == IHrdwStatus.ECdbStatus.CDB_STATUS_NO_COMM) ||
                    (myIndication.m_Status == IHrdwStatus.ECdbStatus.CDB_STATUS_FF_BUSY) ||
                    (myIndication.m_Status == IHrdwStatus.ECdbStatus.CDB_STATUS_WAIT) ||
                    (myIndication.m_Status == IHrdwStatus.ECdbStatus.CDB_STATUS_FF_OFF) )
                {
					_mCurrentMode = EMode.NONE;
					_mCurrentHrdwSel = EHrdwSel.NONE;
				}
		}

		/// <summary>
		/// Shared by the link-established and link-broken events; both reset mode, selection and
		/// the two pot values to defaults.
		/// </summary>
		private static void CdbSerialCommEventLinkEstablishedOrBrokenEventHandler(object myObject, EventArgs ev)
		{
			_mCurrentMode = EMode.NONE;
			_mCurrentHrdwSel = EHrdwSel.NONE;		
			_mCurrentAmmeterPotValue = _mDefaultAmmeterPotValue;
			_mCurrentDacPotValue = _mDefaultDacPotValue;
		}

		/// <summary>
		/// Only acts on Windows, replaying the link handler; on other platforms it does nothing.
		/// </summary>
		public static void SimulateEventsDueToCdbRestart()
		{
			if (bIsWindows)
			{
				// To simulate the reinitialization of CdbApiManager upon restart,
				// the only event function that is called is the event to handle link reset.
				CdbSerialCommEventLinkEstablishedOrBrokenEventHandler(null, null);
			}
		}

		#endregion //Events Handlers

		#region Blocking Call

		// There are certain calls that block the calling functions until the confirmation is received.
		// e.g. SetMode for CDB. This Class provides that functionality.
		public class BlockingCall
		{
			// Default timeout for any CDB Command and response.
			protected const int Timeout = 5000;
			/// <summary>
			/// Records the timeout passed to the most recent Block.
			/// </summary>
			protected virtual int m_Timeout { get; set; }

			protected EStatus m_Status = EStatus.CDB_STATUS_UKNOWN;

			/// <summary>
			/// An AutoResetEvent: a successful WaitOne consumes the signal, and a Set that happens
			/// before Block still releases the next wait.
			/// </summary>
			protected readonly EventWaitHandle mWaitHandle = new AutoResetEvent(false);

			/// <summary>
			/// After a signal, m_Status keeps whatever the signaller stored. On a timeout the hook
			/// runs first, and then the status becomes CDB_ACK_TIMEOUT.
			/// </summary>
			protected virtual void Block(int timeout = Timeout)
			{
				m_Timeout = timeout;
				if (mWaitHandle.WaitOne(m_Timeout))
				{
					Log("BlockingCall class: Resuming Blocked thread", null, 
						TraceEventType.Suspend, EVerbosity.DETAILED);
				}
				else
				{
					Log("Block() Timeout", null, TraceEventType.Error, EVerbosity.TERSE);
					BlockingTimeout();
					m_Status = EStatus.CDB_ACK_TIMEOUT;
				}
			}

			protected virtual void BlockingTimeout()
			{ }

			protected virtual void Unblock()
			{
				Log("BlockingCall class: Unblock()", null, TraceEventType.Resume, EVerbosity.DETAILED);
				mWaitHandle.Set();
			}
		}

		public class BlockingCount : BlockingCall
		{
			private int _mBlockingCount = 0;
			private readonly object _mBlockingCountLock = new object();

			public void Increment()
			{
				lock (_mBlockingCountLock)
				{
					_mBlockingCount++;
				}
				Log("Blocking Count Incremented", null, TraceEventType.Information, EVerbosity.DETAILED);
			}

			/// <summary>
			/// Waits only while the count is positive. Without any Increment, BlockExecution
			/// returns at once with the current status.
			/// </summary>
			protected override void Block(int timeout = Timeout)
			{
				Log("BlockingCount class: Block() with timeout: " + timeout.ToString(), null, TraceEventType.Information, EVerbosity.DETAILED);
				int lBlockingCount;
				lock (_mBlockingCountLock)
				{
					lBlockingCount = _mBlockingCount;
				}
				if (lBlockingCount > 0)
				{
					base.Block(timeout);
				}
			}

			public void BlockExecution(int iTimeout = Timeout)
			{
				Block(iTimeout);
			}

			/// <summary>
			/// Example: after three increments, three successes take the count 2, 1, 0 and unblock
			/// on the last one. If the first confirmation fails instead, the caller is unblocked at
			/// once and the count is set to 0.
			/// </summary>
			public void ConfirmationReceived(EStatus status)
			{
				Log("BlockingCount Class: Confirmation received", null, TraceEventType.Information, EVerbosity.DETAILED);

				bool lUnblock = false;
				lock (_mBlockingCountLock)
				{
					m_Status = status;
					_mBlockingCount--;
					if ((_mBlockingCount <= 0) || (m_Status !=EStatus.CDB_ACK_SUCCESS))
					{
						lUnblock = true;
						_mBlockingCount = 0;
					}
				}
				if (lUnblock)
				{
					Unblock();
				}
			}

			internal EStatus GetStatus()
			{
				return m_Status;
			}

			public EStatus BlockExecutionAndGetStatus(int iTimeout = Timeout)
			{
				BlockExecution(iTimeout);
				// Clears any signal set between the wait returning and this call. GetStatus then
				// reports success, failure or CDB_ACK_TIMEOUT.
				mWaitHandle.Reset();
				return GetStatus();
			}
		}

		#endregion //BlockingCall

		#region Thread synch - SyncConfirmation

		// This call serves the purpose to sync the confirmation.
		public partial class SyncConfirmation : BlockingCall
		{
			private DelegateWaitForConfirmation _mDelConfirmation = null;
			private Timer _mAsyncTimerControl = null;

			// Default (listener's) callback function.
			protected void DelegateDefaultConfirmation(EStatus status = EStatus.CDB_ACK_SUCCESS)
			{
			}

			/// <summary>
			/// Runs on a timer thread with the request as state. It acts only if the request's slot
			/// is still alive; otherwise a confirmation already cleared it, and nothing is done.
			/// </summary>
			private static void TimeOut(Object stateObj)
			{
				Log("Asynchronous Call Timeout", null, TraceEventType.Information, EVerbosity.DETAILED);
				SyncConfirmation lSciblReqListener = (SyncConfirmation)stateObj;
				if (lSciblReqListener != null)
				{
					byte lRequestId = lSciblReqListener.m_RequestId;
					if (m_IdAcknList[lRequestId].reference.IsAlive)
					{
						lSciblReqListener.m_Status = EStatus.CDB_ACK_TIMEOUT;
						lSciblReqListener.ResumeAsync(lRequestId);
					}
				}
			}

			/// <summary>
			/// Frees the slot, so a confirmation arriving later for this ID finds IsAlive false and
			/// is only logged.
			/// </summary>
			protected void RemoveUniqueIdReference()
			{
				Log("Removing weak reference", null, TraceEventType.Information, EVerbosity.EVENTS);
				m_IdAcknList[m_RequestId].reference = new WeakReference(null);
			}

			/// <summary>
			/// The synchronous path waits on the event. The asynchronous path starts a one-shot
			/// timer, whose Infinite period means no repeat, and reports success at once; the real
			/// result later reaches the delegate.
			/// </summary>
			protected override void Block(int timeout = Timeout)
			{
				if (_mWaitForConfirmation)
				{
					string data = ToString() + "Synchronous Call. Blocking Caller's Thread";
					data += "\nSetTimeout: " + timeout.ToString();
					Log(data, null, TraceEventType.Information, EVerbosity.DETAILED);
					base.Block(timeout);
				}
				else
				{
					string data = ToString() + "Asynchronous Call";
					Log(data, null, TraceEventType.Information, EVerbosity.DETAILED);
					_mAsyncTimerControl = new Timer(_mTimeOutDelegate, this, timeout,
						System.Threading.Timeout.Infinite);
					m_Status = EStatus.CDB_ACK_SUCCESS;
				}
			}

			/// <summary>
			/// The slot is cleared under _mThisLock before anyone is notified, so whichever of
			/// timeout or confirmation arrives second finds it not alive. Timer stop and dispose
			/// errors are swallowed. The delegate is called outside the lock.
			/// </summary>
			protected virtual void ResumeAsync(byte uniqueId)
			{
				WeakReference lRef = m_IdAcknList[uniqueId].reference;
				if (lRef.IsAlive)
				{
					bool waitForConfirmation;
					DelegateWaitForConfirmation lDelConfirmation;
					EStatus status;
					lock (_mThisLock)
					{
						waitForConfirmation = _mWaitForConfirmation;
						lDelConfirmation = _mDelConfirmation;
						m_IdAcknList[uniqueId].reference = new WeakReference(null);
						status = m_Status;
                        if (!waitForConfirmation)
                        {
                            try {
                                if (_mAsyncTimerControl != null)
                                {
                                    _mAsyncTimerControl.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                                    _mAsyncTimerControl.Dispose();
                                }
                            } catch (System.ObjectDisposedException) {
                                //Do nothing.
                            } catch (System.NullReferenceException) {
                                //Do nothing.
                            }
                        }
                    }
					if (waitForConfirmation)
					{
						Log("Synchronous Call. Unblocking Caller's Thread", null,
							TraceEventType.Information, EVerbosity.DETAILED);
						Unblock();
					}
					else
					{
						Log("Asynchronous Call. Calling confirmation delegate", null,
							TraceEventType.Information, EVerbosity.DETAILED);
						lDelConfirmation(status);
					}
				}
				else
				{
					Log("Confirmation (Either Timeout / Message) is sent already", 
						null, TraceEventType.Information, EVerbosity.DETAILED);
				}
			}

			/// <summary>
			/// On a synchronous timeout, frees the slot before the base class sets CDB_ACK_TIMEOUT.
			/// </summary>
			protected override void BlockingTimeout()
			{
				RemoveUniqueIdReference();
				base.BlockingTimeout();
			}

			/// <summary>
			/// A null delegate means synchronous with a no-op default callback; a non-null one
			/// means asynchronous. Send only takes an ID and registers the request. The wait or
			/// timer starts in Block.
			/// </summary>
			public virtual EStatus Send(DelegateWaitForConfirmation delWaitForConfirmation = null)
			{
				string logMessage = ToString() + "Send()";
				Log(logMessage, null, TraceEventType.Information, EVerbosity.COARSE);

				if (delWaitForConfirmation == null)
				{
					_mWaitForConfirmation = true;
					_mDelConfirmation = new DelegateWaitForConfirmation(DelegateDefaultConfirmation);
				}
				else
				{
					_mWaitForConfirmation = false;
					_mDelConfirmation = delWaitForConfirmation;
				}
				// Get unique id for so that confirmation can be synchronized.
				m_RequestId = MIdGenerator.Generate();
				// Weak, so the table never keeps the request object alive; once collected, its
				// slot reads as free.
				WeakReference weakReference = new WeakReference(this);
				// IDs repeat after 255 requests. If the holder of the same ID is still registered
				// and alive, for example ID 5 still pending when the counter returns to 5, the
				// request fails instead of overwriting it.
				if (m_IdAcknList[m_RequestId].reference.Target != null)
				{
					logMessage = ToString() + "Send(). " + "Acknowledge list target is not NULL";
					Log(logMessage, null, TraceEventType.Error, EVerbosity.TERSE);
					return EStatus.CDB_ACK_FAILURE;
				}
				m_IdAcknList[m_RequestId].reference = weakReference;
				return EStatus.CDB_ACK_SUCCESS;
			}
		}
		#endregion Thread synch
	}
}
