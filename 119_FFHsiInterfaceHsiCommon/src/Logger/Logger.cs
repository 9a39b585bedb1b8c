/*
 * Provides one process-wide logging object that forwards messages to log4net. The private
 * constructor runs once, on first use of Instance, and turns logging on only if Log4NetConfig.xml
 * sits beside the executing assembly. Without that file, every method returns without writing.
 * Each method checks the log4net level before it writes.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Util;

namespace FFHsiInterface.Hsi.Common.Logger
{
    /// <summary>
    /// Logger class
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Stays null when the configuration file is missing, which turns every logging method into
        /// a no-op.
        /// </summary>
        private static log4net.ILog _log = null;

        /// <summary>
        /// Lazy's default mode runs the constructor at most once, even when several threads read
        /// Instance at the same time.
        /// </summary>
        private static readonly Lazy<Logger> _instance = new Lazy<Logger>(() => new Logger());

        public static Logger Instance
        {
            get { return _instance.Value; }
        }

        private Logger()
        {
            // CodeBase is a URI; its local path is the assembly's file path on every platform.
            string assemblyPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            string configurationFile = Path.Combine(assemblyPath, "Log4NetConfig.xml");
          
            if (File.Exists(configurationFile))
            {
                FileInfo fileInfo = new FileInfo(configurationFile);

                // Log4net
                _log = LogManager.GetLogger("OPCUAClient");
                // log4net thread context properties belong to the calling thread, so this Date
                // value is set only on the thread that first touched Instance.
                log4net.ThreadContext.Properties["Date"] = DateTime.Now;
                // ConfigureAndWatch also reloads the settings whenever the file changes.
                XmlConfigurator.ConfigureAndWatch(fileInfo);
            }
        }
        
        public void Debug(string message)
        {
            if (_log != null && _log.IsDebugEnabled)
            {
                _log.Debug(message);
            }
        }

        public void Info(string message)
        {
            if (_log != null && _log.IsInfoEnabled)
            {
                _log.Info(message);
            }
        }

        public void Warning(string message)
        {
            if (_log != null && _log.IsWarnEnabled)
            {
                _log.Warn(message);
            }
        }

        public void Error(string message)
        {
            if (_log != null && _log.IsErrorEnabled)
            {
                _log.Error(message);
            }
        }

        public void Fatal(string message)
        {
            if (_log != null && _log.IsFatalEnabled)
            {
                _log.Fatal(message);
            }
        }

        /// <summary>
        /// Writes at Fatal level with the exception attached, so it logs only when Fatal is
        /// enabled.
        /// </summary>
        public void Exception(string message, Exception ex)
        {
            if (_log != null && _log.IsFatalEnabled)
            {
                _log.Fatal(message, ex);
            }
        }
    }
}
