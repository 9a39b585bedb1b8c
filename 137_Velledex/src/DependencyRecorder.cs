using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Provides an example IDependencyRecorder implementation
/// </summary>
public class DependencyRecorder : IDependencyRecorder, IFormattable
{
    #region private Member data

    private readonly IList<IDependencyRecord> _dependencyList;

    #endregion

    #region IDependencyRecorder Interface
    

    /// <summary>
    /// Read only access to the DependencyList
    /// </summary>
    public IEnumerable<IdedValueItemReferenceIdentifier> DependencyList
    {
        // Walks the log in order and keeps only values read outside any request, so an id recorded
        // between a request start and its end is not returned. A start raises the depth and an end
        // lowers it; for example start, read A, end, read B yields only B.
        get
        {
            int requestDepth = 0;
            var idList = new List<IdedValueItemReferenceIdentifier>();

            foreach (var dependencyRecord in DependencyRecordList)
            {
                // Other record kinds leave the depth unchanged and are not returned.
                if (dependencyRecord is DependencyStartRequestRecord)
                {
                    requestDepth++;
                }
                else if (requestDepth == 0 && dependencyRecord is DependencyInfo)
                {
                    var request = (DependencyInfo) dependencyRecord;
                    idList.Add(request.GetIdentifier());
                }
                else if (dependencyRecord is DependencyEndRequest)
                {
                    // Nothing stops the depth going below zero; an end with no matching start
                    // makes later reads at depth zero or less, and only reads at exactly zero are
                    // kept.
                    requestDepth--;
                }
            }

            // A new list is built on each call, so callers get a snapshot taken at that moment.
            return idList;
        }
    }

    public IEnumerable<IDependencyRecord> DependencyRecordList
    {
        get
        {
            // The backing list itself is returned, typed only as an enumerable, so later records
            // appear to anyone still iterating it.
            return _dependencyList;
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public DependencyRecorder()
    {
        _dependencyList = new List<IDependencyRecord>();
    }

    /// <summary>
    /// Provides a callback when the specified referenceIdentifier has been accessed.
    /// </summary>
    /// <param name="referenceIdentifier"> Specifies a reference to an item within a device that was accessed.</param>
    public void RecordDependency(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Linear scan over the whole log: recording n values costs about n squared comparisons.
        foreach (var dependencyRecord in _dependencyList)
        {
            // Only earlier value records are checked, and matching uses ValueAccessKeyEquals
            // rather than reference equality, so the same value is logged once however often it is
            // read.
            if ((dependencyRecord is DependencyInfo) && (((DependencyInfo) dependencyRecord).GetIdentifier().ValueAccessKeyEquals(referenceIdentifier)))
                return;
        }

        // The first read of a value is kept at its original position, which fixes its place in the
        // trace and its request depth.
        _dependencyList.Add(new DependencyInfo(referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a request to a specified device has been sent.
    /// </summary>
    /// <param name="requestOperation">Specifies the operation to perform on the device.</param>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that was accessed.</param>
    public void RecordRequestStart(RequestOperation requestOperation, IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        // Every start is appended as it arrives; pairing with an end is left to whoever reads the
        // log.
        _dependencyList.Add(new DependencyStartRequestRecord(requestOperation, referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a request to a specified device has been ended.
    /// </summary>
    /// <param name="requestOperation">Specifies the operation to perform on the device.</param>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that was accessed.</param>
    public void RecordRequestEnd(RequestOperation requestOperation, IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyEndRequest(requestOperation, referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a command has been sent to a specified device.
    /// </summary>
    /// <param name="commandListElement">Specifies the type of command sent. Reading or Writing.</param>
    public void RecordCommandStart(CommandListElement commandListElement)
    {
        _dependencyList.Add(new StartCommandRecord(commandListElement));
    }

    /// <summary>
    /// Provides a callback when a command has been received from a specified device.
    /// </summary>
    /// <param name="commandListElement">Specifies the type of command sent. Reading or Writing.</param>
    public void RecordCommandEnd(CommandListElement commandListElement)
    {
        _dependencyList.Add(new DependencyEndCommand(commandListElement));
    }

    /// <summary>
    /// Provides a callback when a circular dependency has been detected.
    /// </summary>
    /// <param name="message">Specifies a message stating a circular dependency has been found.</param>
    /// <param name="dependencyRecord">Specifies a dependency Record.</param>
    public void RecordCircularDependencyDetected(string message, IDependencyRecord dependencyRecord)
    {
        _dependencyList.Add(new DependencyDetection(message, dependencyRecord));
    }

    /// <summary>
    /// Provides a callback when Defining has started.
    /// </summary>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that called DefaultingStart.</param>
    public void RecordDefaultingStart(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyStartDefaultingRecord(referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a refresh action has started.
    /// </summary>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that caused a refresh action to be initiated.</param>
    public void RecordRefreshActionStart(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyStartVarRefreshActionRecord(referenceIdentifier));
    }

    public void RecordPostReadActionStart(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyStartVarPostReadActionRecord(referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when Defining has ended.
    /// </summary>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that called DefaultingEnd.</param>
    public void RecordDefaultingEnd(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyEndDefaulting(referenceIdentifier));
    }

    public void RecordRefreshActionEnd(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyEndVarRefreshAction(referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a post read action has ended.
    /// </summary>
    /// <param name="referenceIdentifier">Specifies a reference to an item within a device that caused a post-read action to be initiated.</param>
    public void RecordPostReadActionEnd(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        _dependencyList.Add(new DependencyEndVarPostReadAction(referenceIdentifier));
    }

    /// <summary>
    /// Provides a callback when a note has been recorded.
    /// </summary>
    /// <param name="note">Specifies a string that will be recoreded in the dependencyList to provide user comment capability.</param>
    public void RecordNote(string note)
    {
        _dependencyList.Add(new DependencyNote(note));
    }

    /// <summary>
    /// Provides a callback when a request sent to a specified device is assigned an id.
    /// </summary>
    /// <param name="requestId">Specifies the request id.</param>
    public void RecordRequestId(uint requestId)
    {
        _dependencyList.Add(new RequestIdRecord(requestId));
    }

    #endregion

    #region INSERT_TEXT


    /// <summary>
    /// Builds the readable trace. Consecutive request ids are merged onto one line, and so are
    /// consecutive request starts. Defaulting blocks indent their contents by two more levels.
    /// </summary>
    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        var dependencyListString = new System.Text.StringBuilder();
        dependencyListString.AppendLine(string.Format("{0}Dependency Recorder", indentation));

        var inRequestStartSequence = false;
        string inRequestStartSequenceString = string.Empty;

        var inRequestIdSequence = false;
        var inRequestIdSequenceString = string.Empty;

        // Entries sit two levels below the header; for example a header at level 1 puts entries at
        // level 3.
        var nextIndentationCount = indentationCount + 2;
        foreach (var dependencyRecord in DependencyRecordList)
        {
            if (dependencyRecord is RequestIdRecord)
            {
                if (!inRequestIdSequence)
                {
                    inRequestIdSequence = true;
                    // The first id in a run is formatted as a full record; later ids add only
                    // their number after a comma.
                    inRequestIdSequenceString = string.Format("{0}", formatter.Format(dependencyRecord, nextIndentationCount));
                }
                else
                {
                    // Relies on the full record text ending in "[id", as RequestIdRecord writes
                    // it, so the closing bracket added later completes a list such as "[5, 6, 7]".
                    inRequestIdSequenceString += string.Format(", {0}", formatter.Format(((RequestIdRecord)dependencyRecord).GetRequestId(), 0));
                }

                // Skips the request-start handling, so a run of ids does not close an open run of
                // request starts.
                continue;
            }
            else // reset id sequence string
            {
                if (inRequestIdSequence)
                {
                    inRequestIdSequence = false;

                    // Closes the id run at the first record that is not an id. A run that ends the
                    // log is written after the loop.
                    dependencyListString.AppendLine(string.Format("{0}]", inRequestIdSequenceString));
                }
            }

            if (dependencyRecord is DependencyStartRequestRecord && !inRequestStartSequence)
            {
                inRequestStartSequence = true;
                inRequestStartSequenceString = string.Format("{0}", formatter.Format(dependencyRecord, nextIndentationCount));
            }
            else if (dependencyRecord is DependencyStartRequestRecord)
            {
                // Later starts in a run add only their identifier, so one line lists every request
                // sent together.
                inRequestStartSequenceString += string.Format(", {0}", formatter.Format(((DependencyStartRequestRecord)dependencyRecord).ReferenceIdentifier, 0));
            }
            else // reset request start sequence string
            {
                if (inRequestStartSequence)
                {
                    inRequestStartSequence = false;

                    // A run of request starts that ends the log is likewise written after the loop.
                    dependencyListString.AppendLine(string.Format("{0}]", inRequestStartSequenceString));
                }
            }

            if (dependencyRecord is DependencyStartDefaultingRecord)
            {
                // The start record is printed after this increase, so it appears at the deeper
                // level along with its contents.
                nextIndentationCount += 2;
            }

            if (dependencyRecord is DependencyEndDefaulting)
            {
                // The end record is printed after this decrease, so it lines up with the enclosing
                // entries rather than with its own start.
                nextIndentationCount -= 2;
            }

            // Request ends and command records are never printed; they only end an open run of
            // request starts or request ids.
            if (dependencyRecord is DependencyInfo ||
                dependencyRecord is DependencyStartDefaultingRecord ||
                dependencyRecord is DependencyEndDefaulting ||
                dependencyRecord is DependencyStartVarRefreshActionRecord ||
                dependencyRecord is DependencyEndVarRefreshAction ||
                dependencyRecord is DependencyStartVarPostReadActionRecord ||
                dependencyRecord is DependencyEndVarPostReadAction ||
                dependencyRecord is DependencyNote ||
                dependencyRecord is DependencyDetection)
            {
                dependencyListString.AppendLine(string.Format("{0}", formatter.Format(dependencyRecord, nextIndentationCount)));
            }
        }

        if (inRequestIdSequence)
        {
            dependencyListString.AppendLine(string.Format("{0}]", inRequestIdSequenceString));
        }

        if (inRequestStartSequence)
        {
            dependencyListString.AppendLine(string.Format("{0}]", inRequestStartSequenceString));
        }

        return dependencyListString.ToString();
    }
    #endregion
}
