/*
 * Provides a process-wide file logger. Callers register a log file through the static Logger
 * class, get back an integer ID, and later pass that ID to Log. Logger forwards every call to one
 * shared CifLogger, which keeps a lock-guarded table of LogInfo entries keyed by ID. Each write
 * builds a timestamped, single-line entry, moves the file to a single "_old" copy once it reaches
 * the size limit, and appends the line, optionally Base64-encoded. LogInfo holds the settings for
 * one file, and its Enabled flag and size limit are overridden from a registry key that is re-read
 * every 25 writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Runtime;

namespace Framework.Logger
{
	public class Logger
	{
		/// <summary>
		/// Single shared instance that every static member forwards to, so all callers share one ID
		/// table.
		/// </summary>
		private static CifLogger S_instance = new CifLogger();
		private static string S_szDefaultLogDir = "";

		/// <summary>
		/// Initialize the CIF file logging from the cop.
		/// </summary>
		public static int AddLog(string szFilePath)
		{
			// Returns the new log's ID; unlike Log, exceptions raised while adding reach the
			// caller.
			return S_instance.AddLog(szFilePath);
		}

		/// <summary>
		/// Intialize the CIF logging from the cop
		/// </summary>
		public static int AddLog(string szFilePath, bool bBase64Encoded)
		{
			return S_instance.AddLog(szFilePath, bBase64Encoded);
		}

		/// <summary>
		/// Intialize the CIF logging from the cop
		/// </summary>
		public static int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB)
		{
			return S_instance.AddLog(szFilePath, bBase64Encoded, iMaxMB);
		}

		/// <summary>
		/// Intialize the CIF logging from the cop
		/// </summary>
		public static int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB, bool bEnabledByDefault)
		{
			return S_instance.AddLog(szFilePath, bBase64Encoded, iMaxMB, bEnabledByDefault);
		}

		/// <summary>
		/// Intialize the CIF logging from the cop
		/// </summary>
		public static int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB, bool bEnabledByDefault, string szRegistryKey)
		{
			return S_instance.AddLog(szFilePath, bBase64Encoded, iMaxMB, bEnabledByDefault, szRegistryKey);
		}

		/// <summary>
		/// Log the string
		/// </summary>
		public static void Log(int iLogID, string szLogEntry, params object[] oArgs)
		{
			// Any exception, such as an unknown ID or a malformed format string, is swallowed
			// here, so logging does not throw to the caller.
			try
			{
				if (S_instance != null)
				{
					S_instance.Log(iLogID, szLogEntry, oArgs);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Log the string with the provided time!
		/// </summary>
		public static void Log(int iLogID, DateTime dtToLog, string szLogEntry, params object[] oArgs)
		{
			try
			{
				if (S_instance != null)
				{
					S_instance.Log(iLogID, dtToLog, szLogEntry, oArgs);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Find the default logging directory
		/// </summary>
		public static string DefaultLogDir
		{
			get
			{
				if (string.IsNullOrEmpty(S_szDefaultLogDir))
				{
					// Takes the drive root of the Windows folder, so C:\Windows gives C:\CifLogs;
					// the result is cached after the first call.
					string szSysRoot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
					S_szDefaultLogDir = Path.Combine(szSysRoot, "CifLogs");

					if (!Directory.Exists(S_szDefaultLogDir))
					{
						Directory.CreateDirectory(S_szDefaultLogDir);
					}
				}
				return S_szDefaultLogDir;
			}
		}
	}



	/// <summary>
	/// This is used to act as a private Singleton, which is what the CIF file logging used to do
	/// </summary>
	internal class CifLogger
	{
		/// <summary>
		/// Guards only the ID table; file access is serialized separately for each LogInfo through
		/// its SyncRoot.
		/// </summary>
		private object _InfoLock = new object();
		private Dictionary<int, LogInfo> _dicLogInfo = new Dictionary<int, LogInfo>();

		public int AddLog(string szFilePath)
		{
			// Defaults used by the shorter overloads: plain text, a 5 MB limit, enabled, and the
			// default registry key.
			return AddLog(szFilePath, false, 5, true, null);
		}

		public int AddLog(string szFilePath, bool bBase64Encoded)
		{
			return AddLog(szFilePath, bBase64Encoded, 5, true, null);
		}

		public int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB)
		{
			return AddLog(szFilePath, bBase64Encoded, iMaxMB, true, null);
		}

		public int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB, bool bEnabledByDefault)
		{
			return AddLog(szFilePath, bBase64Encoded, iMaxMB, bEnabledByDefault, null);
		}

		public int AddLog(string szFilePath, bool bBase64Encoded, int iMaxMB, bool bEnabledByDefault, string szRegistryKey)
		{
			try
			{
				// Built outside the lock, since the constructor reads the registry.
				LogInfo info = new LogInfo(szFilePath, bBase64Encoded, iMaxMB, bEnabledByDefault, szRegistryKey);
				int iRet = -1;

				lock (_InfoLock)
				{
					// The ID is the count before insertion, so logs get 0, 1, 2 in registration
					// order; taking it under the lock keeps two concurrent callers from getting
					// the same ID.
					iRet = _dicLogInfo.Count;
					_dicLogInfo.Add(iRet, info);
				}

				return iRet;
			}
			catch
			{
				throw;
			}
		}

		public void Log(int iLogID, string szLogEntry, params object[] oArgs)
		{
			// Stamps the entry with the local time at the moment of the call.
			Log(iLogID, DateTime.Now, szLogEntry, oArgs);
		}

		public void Log(int iLogID, DateTime dtToLog, string szLogEntry, params object[] oArgs)
		{
			try
			{
				// Caller arguments are formatted first; a malformed format string throws here and
				// the outer catch drops the entry.
				string szToLog = string.Format(szLogEntry, oArgs);
				// Line breaks are stripped from the message so each entry stays on exactly one
				// line.
				szToLog = string.Format("{0}\ttid={1}\t{2}", FormatTime(dtToLog), System.Threading.Thread.CurrentThread.ManagedThreadId, CleanLog(szToLog));
				LogInfo info = null;

				lock (_InfoLock)
				{
					// An unregistered ID throws KeyNotFoundException, which the outer catch turns
					// into a silent no-op.
					info = _dicLogInfo[iLogID];
				}

				// Rotation errors are caught on their own so the entry is still written if the
				// move fails.
				try
				{
					lock (info.SyncRoot)
					{
						// Counts this write toward the periodic registry re-read, which may change
						// Enabled and MaxSize before they are checked below.
						info.UpdateRuntimeValues();
						#region Check to see if we need to create a new file
						if (info.Enabled && File.Exists(info.FileName))
						{
							FileInfo finfo = new FileInfo(info.FileName);
							// Shifting by 20 gives whole megabytes, rounded down: 5,500,000 bytes
							// >> 20 is 5, so with the default limit of 5 the file is rotated.
							long lSize = (finfo.Length >> 20);

							if (lSize >= info.MaxSize)
							{
								// lets create a new file!
								string szOld = info.FileName + "_old";
								// Only one previous file is kept; an existing _old copy is deleted
								// first so File.Move does not fail on an existing target.
								if (File.Exists(szOld))
								{
									File.Delete(szOld);
								}

								File.Move(info.FileName, szOld);
							}
						}
						#endregion
					}
				}
				catch (Exception)
				{
				}

				StreamWriter sw = null;
				try
				{
					lock (info.SyncRoot)
					{
						if (info.Enabled)
						{
							if (!File.Exists(info.FileName))
							{
								// Covers the first write and the first write after a rotation,
								// when no file exists yet.
								sw = File.CreateText(info.FileName);
							}
							else
							{
								sw = File.AppendText(info.FileName);
							}

							if (info.Base64Encoded)
							{
								#region Encode the text!
								// Each entry is encoded as UTF-8 and written as its own Base64
								// line, so a reader decodes it line by line.
								byte[] buff = Encoding.UTF8.GetBytes(szToLog);
								sw.WriteLine(!info.Base64Encoded ? szToLog : Convert.ToBase64String(buff));
								#endregion
							}
							else
							{
								#region Do not encode the text
								sw.WriteLine(szToLog);
								#endregion
							}

							sw.Flush();
							sw.Close();
						}
					}
				}
				finally
				{
					// Closes the writer if a write throws before the Close inside the lock runs.
					if (sw != null)
					{
						try
						{
							sw.Close();
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private string FormatTime(DateTime dtIn)
		{
			// 0# pads to two digits and 0## to three: month 3, day 7, hour 9, minute 5, second 2
			// and millisecond 45 give 03/07/<year> 09:05:02:045, with a colon before the
			// milliseconds.
			string szFormat = "{0:0#}/{1:0#}/{2} {3:0#}:{4:0#}:{5:0#}:{6:0##}";
			return string.Format(szFormat, dtIn.Month, dtIn.Day, dtIn.Year, dtIn.Hour, dtIn.Minute, dtIn.Second, dtIn.Millisecond);
		}

		private string CleanLog(string szText)
		{
			return szText.Replace("\n", "").Replace("\r", "");
		}
	}

	/// <summary>
	/// Info about the log itself
	/// </summary>
	internal class LogInfo
	{
		/// <summary>
		/// Registry key used when none is given; its Enabled and MaxMBFileSize values override the
		/// constructor settings.
		/// </summary>
		private static string S_szDefaultBaseKey = "SOFTWARE\\FRSI\\DeltaV\\CurrentVersion\\Runtime\\Logging";

		public string FileName = "";
		public bool Base64Encoded;
		public int MaxSize = 5;
		public bool Enabled = true;
		/// <summary>
		/// Counts writes since the last registry read.
		/// </summary>
		private int _iTimeSinceCheck;
		private string _szRegistryKey;
		/// <summary>
		/// Serializes rotation and appends for this one file across threads.
		/// </summary>
		public object SyncRoot = new object();

		public LogInfo()
		{
			_szRegistryKey = S_szDefaultBaseKey;
			_UpdateRuntimeValues();
		}

		public LogInfo(string FileNameIn, bool Base64EncodedIn, int MaxSizeIn)
		{
			FileName = FileNameIn;
			Base64Encoded = Base64EncodedIn;
			MaxSize = MaxSizeIn;
			_szRegistryKey = S_szDefaultBaseKey;
			_UpdateRuntimeValues();
		}

		public LogInfo(string FileNameIn, bool Base64EncodedIn, int MaxSizeIn, bool EnabledByDefault)
		{
			FileName = FileNameIn;
			Base64Encoded = Base64EncodedIn;
			MaxSize = MaxSizeIn;
			_szRegistryKey = S_szDefaultBaseKey;
			Enabled = EnabledByDefault;
			_UpdateRuntimeValues();
		}

		public LogInfo(string FileNameIn, bool Base64EncodedIn, int MaxSizeIn, bool EnabledByDefault, string szRegistryKey)
		{
			FileName = FileNameIn;
			Base64Encoded = Base64EncodedIn;
			MaxSize = MaxSizeIn;
			// A null key falls back to the default key.
			_szRegistryKey = szRegistryKey ?? S_szDefaultBaseKey;
			Enabled = EnabledByDefault;
			// Registry values that are present replace the arguments just assigned.
			_UpdateRuntimeValues();
		}

		public void UpdateRuntimeValues()
		{
			// Starting from zero, the 25th call re-reads the registry and resets the counter, so a
			// change in the registry takes effect within 25 writes.
			if(++_iTimeSinceCheck >= 25)
			{
				_UpdateRuntimeValues();
				_iTimeSinceCheck = 0;
			}
		}

		private void _UpdateRuntimeValues()
		{
			try
			{
				// Opened read-only under HKEY_LOCAL_MACHINE; a missing key leaves the current
				// settings as they are.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(_szRegistryKey, false);
				if (key != null)
				{
					object oValue = key.GetValue("Enabled");
					if (oValue != null)
					{
						try
						{
							// Any nonzero value enables the log; a value that is not a boxed int
							// fails the cast and is ignored, keeping the previous setting.
							Enabled = (int)oValue != 0;
						}
						catch
						{
						}
					}

					oValue = key.GetValue("MaxMBFileSize");
					if (oValue != null)
					{
						try
						{
							int iNewVal = (int)oValue;
							// Only 1 to 49 MB is accepted; any other value keeps the current
							// limit.
							if (iNewVal > 0 && iNewVal < 50)
							{
								MaxSize = iNewVal;
							}
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
