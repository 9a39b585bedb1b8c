/*
 * Reads one bookmark value from a device data node in two steps. Invoke resolves the method node
 * named by the specifier and parses the bookmark data into a key, a value type and a bookmark. It
 * registers these in the reference store against that method node, then resolves the child node at
 * "/key" and starts an asynchronous read on it. GetBookmarkCallback ends that read and builds the
 * result from the node's description and the value read. Both paths end by setting Result and
 * calling RaiseCompleted, and m_DDObject carries the resolved node from the first step to the
 * second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Reads one bookmark value from a device data object in the background; the result arrives
/// through RaiseCompleted.
/// </summary>
public class GetBookmarkActivity : NodeActivityBase
{
    /// <summary>
    /// Assigned in Invoke before the read starts; the callback needs it both to end the read and to
    /// describe the node in the result.
    /// </summary>
    private DdObject m_DDObject;
    private readonly IAddressSpace m_addressSpace;
    private readonly ILogger m_logger;
    private readonly IConversionSupport m_conversionSupport;
    private readonly IReferenceStore m_referenceStore;

    /// <summary>
    /// The cast uses "as", so this yields null if the stored specifier is of another type; the
    /// setter stores through SetNodeSpecifier on the base.
    /// </summary>
    private GetBookmarkSpecifier Specifier
    {
        get { return base.Specifier as GetBookmarkSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    public GetBookmarkActivity(IAddressSpace addressSpace, GetBookmarkSpecifier specifier, IAsyncResult invokeResult, ILogger logger, IConversionSupport conversionSupport, IReferenceStore referenceStore)
        : base(invokeResult, specifier.Id, specifier.CallContext)
    {
        m_addressSpace = addressSpace;
        Specifier = specifier;
        m_logger = logger;
        m_conversionSupport = conversionSupport;
        m_referenceStore = referenceStore;
    }

    public override void Invoke()
    {
        try
        {
            var methodObject = (MethodObject)m_addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
            // If the parsed reference id is not an IDdAttributeAccessIdentifier, the cast throws
            // InvalidCastException, which the general catch turns into a failure result.
            var key = ((IDdAttributeAccessIdentifier)m_conversionSupport.ParseReferenceId(Specifier.BookmarkData)).GetAttributeAccessKeyAsString();
            var valueType = m_conversionSupport.ResolveUidGeneratorType(Specifier.BookmarkData);
            // The bookmark node is addressed as a child of the method node, so a key "abc" gives
            // the relative path "/abc" under the method node's id.
            var bookmarkNodeRelativePath = new NodeRelativePath
            {
                NodeId = methodObject.NodeId,
                RelativePath = "/" + key
            };

            // The entry is stamped with the method node's timestamp and is stored before the
            // bookmark node is resolved on the next line.
            m_referenceStore.AddReference(methodObject, new BookmarkData(key, valueType, methodObject.TimeStamp, m_conversionSupport.ParseBookmark(Specifier.BookmarkData)));

            m_DDObject = (DdObject)m_addressSpace.GetNode(bookmarkNodeRelativePath, Specifier.CallContext);
            // This activity is passed as the state, but the callback reads m_DDObject rather than
            // the state to reach the node.
            m_DDObject.BeginGetBookmark(Specifier.CallContext, GetBookmarkCallback, this);
        }
        catch (StatusException ex)
        {
            // A StatusException keeps its own status; node and value are null because no node was
            // read.
            Result = new GetBookmarkResult(Target, ex.Status, null, null);

            m_logger.Log(new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });

            // Completion must be raised here, since this path has no callback that would do it.
            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Any other exception is reported as the default information model status with success
            // set to false.
            Result = new GetBookmarkResult(Target, new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false), null, null);

            m_logger.Log(new LogEntry("Unhandled exception occurred while executing RunAsync() for get bookmark activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) {ExtendedProperties = {{"Activity", this}, {"Exception", ex}}});

            RaiseCompleted();
        }
    }

    private void GetBookmarkCallback(IAsyncResult asyncResult)
    {
        Status status;
        // Stays null when ending the read fails, so a failed result carries no value.
        string bookmarkValue = null;
        try
        {
            var result = m_DDObject.EndGetBookmark(asyncResult);
            bookmarkValue = result.BookmarkValue;
            status = result.Status;
        }
        catch (StatusException ex)
        {
            status = ex.Status;
            m_logger.Log(new LogEntry("GetBookmarkCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }
        catch (Exception ex)
        {
            status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            m_logger.Log(new LogEntry("Unhandled exception occurred while executing GetBookmarkCallback() for GetBookmark activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }
        // The node description is built from m_DDObject even when the read failed, so failed
        // results still name the node that was asked.
        Result = new GetBookmarkResult(Target, status,
                new Node
                {
                    NodeId = m_DDObject.NodeId,
                    BrowseName = m_DDObject.BrowseName,
                    BrowsePath = m_DDObject.BrowsePath,
                    TypeDefinition = m_DDObject.TypeDefinition
                }, bookmarkValue
                );
        RaiseCompleted();
    }
}
