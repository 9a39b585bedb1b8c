using Logging.Interfaces;
using System;
using ILogger = Logging.Interfaces.ILogger;

/// <summary>
/// The Logger used by the HartModemDriverLibrary, it uses an existing Logger
/// and extends it by adding "HartModem" as a category to all log entries.
/// </summary>
public class HartModemLogger : ILogger
{
    /// <summary>
    /// The "external" logger that will get all the log entries.
    /// </summary>
    private readonly Velledex.CCS.Common.Logging.Interfaces.ILogger _externalLogger;

    /// <summary>
    /// Initializes a new instance of the <see cref="HartModemLogger"/> class.
    /// </summary>
    /// <param name="logger">The external logger, this is the logger that will get all the log entries.</param>
    public HartModemLogger(Velledex.CCS.Common.Logging.Interfaces.ILogger logger)
    {
        if (logger == null)
        {
            throw new ArgumentNullException(nameof(logger));
        }

        _externalLogger = logger;
    }

    ///<inheritdoc cref="ILogger.Log"/>
    public void Log(LogEntry entry)
    {
        // The incoming entry comes from the driver's logging interface, so it is rebuilt with the
        // same fields as the host's entry type before it is passed on.
        var logEntry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
            entry.Message,
            entry.Categories,
            entry.ExtendedProperties,
            entry.Severity,
            entry.Priority,
            entry.EventId);
        // The duplicate check runs against the incoming entry, so an entry that already carries
        // "HartModem" is passed on without a second copy.
        AddCategory("HartModem", entry, logEntry);
        _externalLogger.Log(logEntry);
    }

    ///<inheritdoc cref="ILogger.LogFormat"/>
    public void LogFormat(LogEntry entry, string format, params object[] args)
    {
        var logEntry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
            entry.Message,
            entry.Categories,
            entry.ExtendedProperties,
            entry.Severity,
            entry.Priority,
            entry.EventId);
        AddCategory("HartModem", entry, logEntry);
        // Formatting is left to the external logger, so format and args reach it unchanged.
        _externalLogger.LogFormat(logEntry, format, args);
    }

    /// <summary>
    /// Adds a category to the entry's Categories, if the category doesn't exist.
    /// </summary>
    /// <param name="categoryToAdd">The category to add.</param>
    /// <param name="extLogEntry">The External Log Entry.</param>
    /// <param name="logEntry">The Log Entry.</param>
    private void AddCategory(
        string categoryToAdd,
        LogEntry extLogEntry,
        Velledex.CCS.Common.Logging.Interfaces.LogEntry logEntry)
    {
        var found = false;
        // The comparison is ordinal and case-sensitive, so "hartmodem" does not count as a match.
        foreach (var category in extLogEntry.Categories)
        {
            if (category == categoryToAdd)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            logEntry.Categories.Add(categoryToAdd);
        }
    }

    ///<inheritdoc cref="ILogger.ShouldLog"/>
    public bool ShouldLog(LogEntry entry)
    {
        // The category is added here as in Log, so the external logger's filter sees the same
        // categories as the entry it would later receive.
        var logEntry = new Velledex.CCS.Common.Logging.Interfaces.LogEntry(
            entry.Message,
            entry.Categories,
            entry.ExtendedProperties,
            entry.Severity,
            entry.Priority,
            entry.EventId);
        AddCategory("HartModem", entry, logEntry);
        return _externalLogger.ShouldLog(logEntry);
    }
}
