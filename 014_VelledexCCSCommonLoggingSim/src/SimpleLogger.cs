/*
 * Filters log entries through a global switch, a list of rules and a per-severity table, formats
 * each one as text, and writes it to the console, Trace and/or a per-day file. In immediate mode
 * the caller's thread does the writing. Otherwise entries are queued and a background thread
 * drains the queue in batches. The queue is guarded by _wrLogLock, the rules and switches by
 * _wrRulesLock, and the writer-thread flag by _threadLock.
 */
namespace Velledex.CCS.Common.Logging.Simple
{
  using Velledex.CCS.Common.Logging.Interfaces;

  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Threading;

  public class SimpleLogger : ILogger
  {
    private readonly object _wrLogLock = new object();

    private readonly object _wrRulesLock = new object();

    /// <summary>
    /// Holds one entry for each TraceEventType value, so the lookup at the end of ShouldLog finds a
    /// key. Information and Verbose start disabled.
    /// </summary>
    private readonly Dictionary<TraceEventType, bool> _eventAllowedLogList = new Dictionary<TraceEventType, bool>();

    /// <summary>
    /// If any rule here accepts an entry, that entry is logged even when its severity is disabled
    /// in the table.
    /// </summary>
    private readonly List<ILoggingRule> _accessList = new List<ILoggingRule>();

    /// <summary>
    /// Holds formatted entries waiting for the writer thread. Log and WriteLogs touch it only while
    /// holding _wrLogLock.
    /// </summary>
    private readonly Queue<StringBuilder> _queueOfLogsToWrite = new Queue<StringBuilder>();

    private readonly object _threadLock = new object();

    private bool _bAllowLogging;

    private readonly bool _bLogToTrace;

    private readonly bool _bLogToConsole;

    private readonly bool _bLogToFile;

    private readonly StreamWriter _streamWriter;

    private readonly IFormatter _formatter;

    private readonly bool _bLogImmediate;

    /// <summary>
    /// Read and set only under _threadLock, so Log starts at most one writer thread at a time.
    /// </summary>
    private bool _isWrittingThreadRunning;

    public SimpleLogger(string directoryToLog, bool bShouldLog, bool bLogToFile, bool bLogToConsole, bool bLogToTrace, IFormatter formatter, bool bLogImmediate)
    {
      this._eventAllowedLogList.Add(TraceEventType.Critical, true);
      this._eventAllowedLogList.Add(TraceEventType.Error, true);
      this._eventAllowedLogList.Add(TraceEventType.Information, false);
      this._eventAllowedLogList.Add(TraceEventType.Resume, true);
      this._eventAllowedLogList.Add(TraceEventType.Start, true);
      this._eventAllowedLogList.Add(TraceEventType.Stop, true);
      this._eventAllowedLogList.Add(TraceEventType.Suspend, true);
      this._eventAllowedLogList.Add(TraceEventType.Transfer, true);
      this._eventAllowedLogList.Add(TraceEventType.Verbose, false);
      this._eventAllowedLogList.Add(TraceEventType.Warning, true);
      this._bAllowLogging = bShouldLog;
      this._bLogToFile = bLogToFile;
      this._bLogToConsole = bLogToConsole;
      this._bLogToTrace = bLogToTrace;
      this._formatter = formatter;
      this._bLogImmediate = bLogImmediate;

      // The short UTC date has its slashes replaced by underscores, so a date shown as "m/d/yyyy"
      // gives trace_m_d_yyyy.log. Loggers created on the same UTC day append to the same file.
      var logFilePath = $"{directoryToLog}\\trace_{DateTime.UtcNow.Date.ToShortDateString().Replace("/", "_")}.log";

      try
      {
        // Opens and closes the file once to test whether it can be appended to.
        File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read).Close();
      }
      catch (Exception)
      {
        // If the test open fails, the name gets a GUID suffix so this logger uses its own file. If
        // this second open also fails, the exception leaves the constructor.
        logFilePath = $"{directoryToLog}\\trace_{DateTime.UtcNow.Date.ToShortDateString().Replace("/", "_")}_{Guid.NewGuid()}.log";
        File.Open(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read).Close();
      }

      this._streamWriter = File.AppendText(logFilePath);

      // With AutoFlush on, each Write reaches the file without an explicit Flush call.
      this._streamWriter.AutoFlush = true;

      this._streamWriter.Write("======================Start of Log======================{0}", Environment.NewLine);
    }

    public void ClearLoggingRules()
    {
      lock (this._wrRulesLock)
      {
        this._accessList.Clear();
      }
    }

    public void AllowLogging(IEnumerable<ILoggingRule> loggingRules)
    {
      lock (this._wrRulesLock)
      {
        // ClearLoggingRules takes _wrRulesLock again. Monitor locks can be re-entered by the same
        // thread, so holding the outer lock lets the clear and the re-adds happen as one step with
        // respect to ShouldLog.
        this.ClearLoggingRules();

        foreach (var rule in loggingRules)
        {
          this.AllowLogging(rule);
        }
      }
    }

    public void AllowLogging(ILoggingRule loggingrule)
    {
      lock (this._wrRulesLock)
      {
        this._accessList.Add(loggingrule);
      }
    }

    public void AllowLogging(bool bAllowLogging, TraceEventType type)
    {
      lock (this._wrRulesLock)
      {
        this._eventAllowedLogList[type] = bAllowLogging;
      }
    }

    public void AllowLogging(bool bAllowLogging)
    {
      lock (this._wrRulesLock)
      {
        this._bAllowLogging = bAllowLogging;
      }
    }

    public bool ShouldLog(LogEntry entry)
    {
      lock (this._wrRulesLock)
      {
        // Checks run in this order: the global switch, then the rules (the first match wins), then
        // the severity table.
        if (!this._bAllowLogging)
        {
          return false;
        }

        foreach (var rule in this._accessList)
        {
          if (rule.ShouldAllow(entry))
          {
            return true;
          }
        }

        return this._eventAllowedLogList[entry.Severity];
      }
    }

    public void Log(LogEntry entry)
    {
      lock (this._wrLogLock)
      {
        if (!this.ShouldLog(entry))
        {
          return;
        }

        // In immediate mode the entry is formatted and written while _wrLogLock is held, so two
        // entries' text never interleaves.
        if (this._bLogImmediate)
        {
          var toLog = this.FormatEntry(entry).ToString();

          if (this._bLogToConsole)
          {
            Console.WriteLine(toLog);
          }

          if (this._bLogToTrace)
          {
            Trace.WriteLine(toLog);
          }

          if (this._bLogToFile)
          {
            this._streamWriter.Write(toLog);
          }
        }
        else
        {
          this._queueOfLogsToWrite.Enqueue(this.FormatEntry(entry));

          lock (this._threadLock)
          {
            // If a writer thread is already running it will dequeue the new entry, so no second
            // thread is started.
            if (!this._isWrittingThreadRunning)
            {
              this._isWrittingThreadRunning = true;
              var thread = new Thread(this.WriteLogs) { Name = "LogThread" };
              thread.Start();
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs on the background thread and joins queued entries into one StringBuilder. It writes the
    /// batch when the queue is empty or the batch exceeds 100000 characters. When the queue is
    /// empty it sleeps 100 ms and checks once more, and it exits when that check still finds
    /// nothing.
    /// </summary>
    private void WriteLogs()
    {
      StringBuilder sb;
      StringBuilder next = null;

      lock (this._wrLogLock)
      {
        if (this._queueOfLogsToWrite.Count > 0)
        {
          next = this._queueOfLogsToWrite.Dequeue();
        }
      }

      sb = new StringBuilder();

      while (next != null)
      {
        sb.Append(next);

        lock (this._wrLogLock)
        {
          next = this._queueOfLogsToWrite.Count > 0 ? this._queueOfLogsToWrite.Dequeue() : null;
        }

        // Write the collected logs once the queue is drained or the batch grows too large.
        if (next == null ? sb.Length > 0 : sb.Length > 100000)
        {
          // The batch is joined before writing, so the console and Trace each get a single
          // WriteLine per batch rather than one per entry.
          if (this._bLogToConsole)
          {
            Console.WriteLine(sb.ToString());
          }

          if (this._bLogToTrace)
          {
            Trace.WriteLine(sb.ToString());
          }

          if (this._bLogToFile)
          {
            this._streamWriter.Write(sb.ToString());
          }

          sb.Clear();
        }

        if (next == null)
        {
          // No logs to write. Go to sleep.
          Thread.Sleep(100);

          // If the queue is still empty after the sleep, next stays null and the loop ends.
          lock (this._wrLogLock)
          {
            if (this._queueOfLogsToWrite.Count > 0)
            {
              next = this._queueOfLogsToWrite.Dequeue();
            }
          }
        }
      }

      lock (this._threadLock)
      {
        // Clearing the flag lets the next queued Log call start a new writer thread.
        this._isWrittingThreadRunning = false;
      }
    }

    private StringBuilder FormatEntry(LogEntry entry)
    {
      var sb = new StringBuilder();

      // Builds the header from the UTC time in 12-hour format with milliseconds and AM/PM, then
      // the categories, event id, severity and priority. The message follows on the next line.
      sb.AppendLine(string.Format("{0} Categories : [{3}], EventId [{4}], Severity [{5}], Priority [{6}]{1}{2}", DateTime.UtcNow.ToString("MM/dd/yyyy hh:mm:ss.fff tt"), Environment.NewLine, entry.Message, this.CSV(entry.Categories.ToList()), entry.EventId, entry.Severity, entry.Priority));

      if (entry.ExtendedProperties.Any())
      {
        sb.AppendLine("Extended Properties");
        sb.AppendLine(this.Format(entry.ExtendedProperties.ToList()));
      }

      return sb;
    }

    private string Format(IEnumerable<KeyValuePair<string, object>> entryExtendedProperties)
    {
      var sb = new StringBuilder();

      foreach (var kvp in entryExtendedProperties)
      {
        sb.AppendLine($"[{kvp.Key}]");
        // Each value is formatted by _formatter at level 1 and wrapped in braces on lines of their
        // own.
        sb.AppendLine($"{{{Environment.NewLine}{this._formatter.Format(kvp.Value, 1)}{Environment.NewLine}}}");
      }

      return sb.ToString();
    }

    /// <summary>
    /// Joins the items with ", ". For example ["a","b","c"] gives "a, b, c", and an empty list
    /// gives "".
    /// </summary>
    private string CSV(IList<string> list)
    {
      var sb = new StringBuilder();

      var i = 0;
      while (true)
      {
        if (list.Count <= 0)
        {
          break;
        }

        sb.Append(i == 0 ? list[i] : ", " + list[i]);

        if (++i >= list.Count)
        {
          break;
        }
      }

      return sb.ToString();
    }

    public void LogFormat(LogEntry entry, string format, params object[] args)
    {
      // Checking first skips string.Format when the entry would be filtered out. Log runs the same
      // check again.
      if (!this.ShouldLog(entry))
      {
        return;
      }

      entry.Message = string.Format(format, args);

      this.Log(entry);
    }
  }
}
