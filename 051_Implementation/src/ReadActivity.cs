/*
 * Reads a set of named attributes from one node of the address space as an asynchronous activity.
 * The constructor copies the specifier's attribute names into ItemNames. Invoke looks the node up
 * and starts BeginRead with those names, the specifier's Id and call context, passing ReadCallback
 * and the activity itself. No node type is required. The callback collects the per-attribute read
 * results and a status, builds a ReadResult keyed by the specifier Id, and raises completion;
 * failures in Invoke set a ReadResult with no node or attribute data and raise completion there.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Linq;
using Data = Velledex.CCS.InformationModel.Data;

/// <summary>
/// Read activity
/// </summary>
public class ReadActivity : NodeActivityBase, IItemNameSource
{
    /// <summary>
    /// Node under async operation
    /// </summary>
    INode _node;

    /// <summary>
    /// The address space
    /// </summary>
    private readonly IAddressSpace _addressSpace;

    /// <summary>
    /// The logger
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Gets the attribute names.
    /// </summary>
    /// <value>
    /// The attribute names.
    /// </value>
    public ICollection<string> ItemNames { get; private set; }

    /// <summary>
    /// Gets or sets the read specifier.
    /// </summary>
    /// <value>
    /// The read specifier.
    /// </value>
    private ReadSpecifier ReadSpecifier
    {
        // The as cast returns null if the base holds a specifier that is not a ReadSpecifier.
        get { return Specifier as ReadSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ReadActivity" /> class.
    /// </summary>
    /// <param name="addressSpace">The address space.</param>
    /// <param name="readSpecifier">The read specifier.</param>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <param name="logger">The logger.</param>
    public ReadActivity(IAddressSpace addressSpace, ReadSpecifier readSpecifier, IAsyncResult asyncResult, ILogger logger) : base(asyncResult, readSpecifier.Id, readSpecifier.CallContext)
    {
        _addressSpace = addressSpace;
        ReadSpecifier = readSpecifier;
        _logger = logger;
        // Must follow the assignment above, because the getter reads the specifier back from the
        // base. ToList makes a separate list, so ItemNames does not track later changes to the
        // specifier's collection; a null AttributeNames makes the constructor throw.
        ItemNames = ReadSpecifier.AttributeNames.ToList();
    }

    /// <summary>
    /// Invokes BeginRead on the Node.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // Any node type is accepted here. If GetNode returns null, the next call throws and
            // the general catch reports Unknown.
            _node = _addressSpace.GetNode(ReadSpecifier.NodeRelativePath, ReadSpecifier.CallContext);
            // The specifier Id is passed along with the attribute names and call context.
            _node.BeginRead(ReadSpecifier.AttributeNames, ReadSpecifier.Id, ReadSpecifier.CallContext, ReadCallback, this);
        }
        catch (StatusException ex)
        {
            // Results are keyed by ReadSpecifier.Id, and on this path both the node data and the
            // attribute results are null.
            Result = new ReadResult(ReadSpecifier.Id, ex.Status, null, null);

            var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Exceptions other than StatusException are reported with the Unknown status code.
            Result = new ReadResult(ReadSpecifier.Id, new Status(StatusCodes.InformationModelStatus.Unknown), null, null);

            var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for read activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
    }

    /// <summary>
    /// Reads the callback.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        // Starts as an empty list, so a failed EndRead still leaves a non-null, empty collection
        // in the result.
        var attributeResults = new List<Data.AttributeReadResult>();
        Status status;

        // The loop body runs exactly once.
        do
        {
            try
            {
                attributeResults = _node.EndRead(asyncResult).ToList();
                // Reached only when EndRead returned and ToList succeeded; a null return makes
                // ToList throw, which gives the Unknown status below.
                status = new Status(null, StatusType.None, true);
            }
            catch (StatusException ex)
            {
                // The status from the exception replaces the success status, and attributeResults
                // stays empty.
                status = ex.Status;

                var logEntry = new LogEntry("ReadCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Activity", this);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(logEntry);
            }
            catch (Exception ex)
            {
                status = new Status(StatusCodes.InformationModelStatus.Unknown);

                var logEntry = new LogEntry("Unhandled exception occurred while executing ReadCallback() for read activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Activity", this);
                logEntry.ExtendedProperties.Add("Exception", ex);
                _logger.Log(logEntry);
            }

        } while (false);

        // Node data is filled in on every outcome of EndRead, because _node was set in Invoke
        // before BeginRead was called.
        Result = new ReadResult(ReadSpecifier.Id, status, new Data.Node()
        {
            NodeId = _node.NodeId,
            BrowseName = _node.BrowseName,
            BrowsePath = _node.BrowsePath,
            TypeDefinition = _node.TypeDefinition
        }, attributeResults);

        // Completion is raised after Result is assigned, once per callback.
        RaiseCompleted();
    }
}
