using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Helper methods for checking the records held by a dependency recorder.
/// </summary>
public class DependencyRecordValidator
{
    private readonly ILogger _logger;

    /// <summary>
    /// The logger used to report unexpected dependency records.
    /// </summary>
    public ILogger Logger => _logger;

    /// <summary>
    /// Creates an instance of the dependency record validator.
    /// </summary>
    /// <param name="logger"></param>
    public DependencyRecordValidator(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Helper to determine whether an unmatched post read action start record for a given data item reference exists in the recording
    /// </summary>
    /// <param name="dependencyRecorder">the dependency recorder</param>
    /// <param name="referenceIdentifier">the reference identifier the record is for</param>
    /// <returns>whether an unmatched start record for the reference identifier has been found</returns>
    public bool ContainsReferenceIdentifier(IDependencyRecorder dependencyRecorder,
        IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // The stack returned holds only post-read action starts that never got a matching end, so
        // a closed action is not reported.
        foreach (DependencyStartVarPostReadActionRecord record in FindStartDependencyRecord<
            DependencyStartVarPostReadActionRecord, DependencyEndVarPostReadAction>(dependencyRecorder.DependencyRecordList))
        {
            // Both sides are cast to the base type so the base equality is used for the
            // comparison.
            if(((ReferenceIdentifier) record.ReferenceIdentifier).Equals((ReferenceIdentifier) referenceIdentifier))
                return true;
        }

        // Also reached for an empty recording, since no start records are then left open.
        return false;
    }

    /// <summary>
    /// Collects the start dependency records that have no matching end record.
    /// An error is logged for each end record that does not match the most recent open start record.
    /// </summary>
    /// <param name="dependencyRecordList">The dependency record list</param>
    /// <typeparam name="TStart">Type of start dependency record to be found</typeparam>
    /// <typeparam name="TEnd">Type of end dependency record to be found</typeparam>
    /// <returns>The start records left without a matching end record</returns>
    private Stack<TStart> FindStartDependencyRecord<TStart, TEnd>(
        IEnumerable<IDependencyRecord> dependencyRecordList)
        where TStart : class, IDependencyRecord
        where TEnd : class, IDependencyRelation
    {
        // Starts are kept on a stack so each end record is matched against the most recent open
        // start, assuming properly nested start and end pairs.
        Stack<TStart> startRecords = new Stack<TStart>();

        foreach (IDependencyRecord dependencyRecord in dependencyRecordList)
        {
            // A start record is checked first; an item of neither type is ignored.
            TStart dependencyStartRecord = dependencyRecord as TStart;
            TEnd dependencyEndRecord = dependencyRecord as TEnd;

            if (dependencyStartRecord != null)
            {
                startRecords.Push(dependencyStartRecord);
                continue;
            }

            if (dependencyEndRecord != null)
            {
                // An end record arriving with nothing open is logged and skipped rather than
                // thrown, so the scan continues.
                if (!startRecords.Any())
                {
                    LogEntry error = new LogEntry(
                        "Unexpected IDependencyEndRecord in the DependencyRecorder, the stack is already empty so no matching starting IDependencyRecords could be found.",
                        new List<string> {"General", "ConfigurationManager", "Configuration"},
                        new Dictionary<string, object>
                        {
                            {"DependencyRecord", dependencyEndRecord},
                            {"DependencyRecordList", dependencyRecordList}
                        },
                        TraceEventType.Error);
                    Logger.Log(error);
                    continue;
                }

                // Only the top of the stack is compared; an end matching a deeper start is still
                // logged and leaves the stack unchanged.
                if (dependencyEndRecord.DependsOn(startRecords.Peek()))
                {
                    startRecords.Pop();
                    continue;
                }

                // On a mismatch the open start stays on the stack and will appear in the result as
                // unmatched.
                LogEntry logEntry = new LogEntry(
                    "Unexpected IDependencyEndRecord in the DependencyRecorder no starting IDependencyRecords match this one.",
                    new List<string> {"General", "ConfigurationManager", "Configuration"},
                    new Dictionary<string, object>
                    {
                        {"DependencyRecord", dependencyEndRecord},
                        {"DependencyRecordList", dependencyRecordList}
                    },
                    TraceEventType.Error);
                Logger.Log(logEntry);
            }
        }

        // The remaining records are returned in reverse order of appearance, the most recent open
        // start first.
        return startRecords;
    }
}
