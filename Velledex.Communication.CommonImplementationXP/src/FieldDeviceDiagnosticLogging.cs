using System;
using System.Collections.Generic;
using System.IO;

namespace Velledex.Communication.CommonImplementationXP
{
    /// <summary>
    /// The handheld's field device communication log: one text file per protocol in
    /// DiagnosticLoggingFolder, written only while CommLoggingEnabled is set. The HSI host comms set
    /// both properties from their configuration and call Initialize before they log.
    /// </summary>
    public static class FieldDeviceDiagnosticLogging
    {
        public enum LoggingProtocol
        {
            HART,
            Fieldbus
        }

        private static readonly object Sync = new object();
        private static readonly Dictionary<LoggingProtocol, StreamWriter> Writers = new Dictionary<LoggingProtocol, StreamWriter>();

        /// <summary>
        /// Whether communication is logged at all.
        /// </summary>
        public static bool CommLoggingEnabled { get; set; }

        /// <summary>
        /// The folder the log files are written to.
        /// </summary>
        public static string DiagnosticLoggingFolder { get; set; }

        /// <summary>
        /// The log file of a protocol in the given folder.
        /// </summary>
        public static string LogFilePath(string folder, LoggingProtocol protocol)
        {
            return Path.Combine(folder, protocol + "CommunicationLog.txt");
        }

        /// <summary>
        /// (Re)starts the log of a protocol with the current settings: closes its file, and when
        /// logging is enabled and a folder is set, opens the protocol's file there (appending) and
        /// writes a start line.
        /// </summary>
        public static void Initialize(LoggingProtocol protocol)
        {
            lock (Sync)
            {
                if (Writers.TryGetValue(protocol, out var writer))
                {
                    writer.Dispose();
                    Writers.Remove(protocol);
                }
                if (!CommLoggingEnabled || string.IsNullOrEmpty(DiagnosticLoggingFolder))
                {
                    return;
                }
                Directory.CreateDirectory(DiagnosticLoggingFolder);
                writer = new StreamWriter(LogFilePath(DiagnosticLoggingFolder, protocol), true) { AutoFlush = true };
                Writers[protocol] = writer;
                writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} communication logging started", DateTime.Now, protocol);
            }
        }

        /// <summary>
        /// Writes one line to the protocol's log; nothing while logging is disabled or the protocol's
        /// log was not started. With timeStamped the line starts with the time of day in
        /// milliseconds (the HART frames are logged so, to follow their timing).
        /// </summary>
        public static void Log(LoggingProtocol protocol, string message, bool timeStamped = false)
        {
            if (!CommLoggingEnabled)
            {
                return;
            }
            lock (Sync)
            {
                if (!Writers.TryGetValue(protocol, out var writer))
                {
                    return;
                }
                writer.WriteLine(timeStamped ? $"{DateTime.Now:HH:mm:ss.fff} {message}" : message);
            }
        }
    }
}
