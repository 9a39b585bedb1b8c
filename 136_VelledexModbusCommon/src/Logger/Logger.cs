/*
 * Wraps log4net behind a static facade. The static constructor runs Init once. When a Log.Config
 * file sits beside the entry assembly, Init loads its log4net element into a repository created
 * for that assembly, then stores one logger in _Logger. Every Log* method and Exception read that
 * shared field, return silently while it is null, and check the level's enabled flag before
 * formatting. ShutDownLogger shuts the logger's repository down, and later calls still go through
 * the same field.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Velledex.Modbus.Common.Logger
{
    public static class Logger
    {
        #region -- Constructor --

        static Logger()
        {
          Init();
        }

        #endregion

        #region -- Private Fields --

        /// <summary>
        /// Stays null if Init throws before assigning it, for example when the repository already
        /// exists or the config file fails to load; every logging method then does nothing.
        /// </summary>
        private static ILog _Logger;

        #endregion

        #region -- Static Functions --
        public static log4net.ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        private static void Init()
        {
            try
            {
                // Resolved from the entry assembly's folder, not the working directory, so the
                // same file is found wherever the process is started from.
                string logFilepath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Log.Config");

                if (File.Exists(logFilepath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(File.OpenRead(logFilepath));
                    log4net.Repository.ILoggerRepository repository = LogManager.CreateRepository(Assembly.GetEntryAssembly(), typeof(log4net.Repository.Hierarchy.Hierarchy));
                    // Set before Configure so the property already exists while the configuration
                    // is applied.
                    log4net.ThreadContext.Properties["Date"] = DateTime.Now;
                    XmlConfigurator.Configure(repository, xmlDoc["log4net"]);
                }
                // Assigned even when no Log.Config exists, in which case it uses whatever
                // configuration log4net already has.
                _Logger = GetLogger(typeof(Logger));

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Logger: Excetion => " + ex.ToString());
            }
        }

        public static void LogDebug(string context, string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsDebugEnabled)
                {
                    // Formatting happens only after the level check, so disabled levels cost no
                    // string work; context "Poll" and message "timeout" log "[Poll] [timeout]".
                    _Logger.Debug(String.Format("[{0}] [{1}]", context, message));
                }
            }

        }

        public static void LogError(string context, string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error(String.Format("[{0}] [{1}]", context, message));
                }
            }
        }

        public static void LogError(string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsErrorEnabled)
                {
                    _Logger.Error(String.Format("[{0}]", message));
                }
            }
        }

        public static void LogFatal(string context, string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsFatalEnabled)
                {
                    _Logger.Fatal(String.Format("[{0}] [{1}]", context, message));
                }
            }
        }

        public static void LogInfo(string context, string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsInfoEnabled)
                {
                    _Logger.Info(String.Format("[{0}] [{1}]", context, message));
                }
            }
        }
        public static void LogInfo(string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsInfoEnabled)
                {
                    _Logger.Info(String.Format("[{0}]", message));
                }
            }
        }

        public static void LogWarn(string context, string message)
        {
            if (_Logger != null)
            {
                if (_Logger.IsWarnEnabled)
                {
                    _Logger.Warn(String.Format("[{0}] [{1}]", context, message));
                }
            }
        }

        public static void Exception(string message, Exception ex)
        {
            if (_Logger != null)
            {
                // Logged at Fatal level with the exception attached, so it is skipped whenever
                // Fatal is disabled.
                if (_Logger.IsFatalEnabled)
                {
                    _Logger.Fatal(message, ex);
                }
            }
        }

        /// <summary>
        /// ShutDownLogger will forcefully shut down the logger repository.
        /// </summary>
        public static void ShutDownLogger()
        {
            // Each null-conditional step makes this a no-op if Init failed; _Logger is not cleared
            // afterwards.
            _Logger?.Logger?.Repository?.Shutdown();
        }
        
        #endregion
    }
}
