using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Results;

/// <summary>
/// Compose component and it's interactions to perform a 'Browse' operations on the Information Model.
/// </summary>
public class BrowseActivity : NodeActivityBase
{
    #region Private Properties

    /// <summary>
    /// Hides the base specifier with the browse-specific type; the getter yields null if the base
    /// holds any other specifier type.
    /// </summary>
    private new BrowseSpecifier Specifier
    {
        get { return base.Specifier as BrowseSpecifier; }
        // Stores through the base, so base.Specifier and this property always refer to the same
        // object.
        set { SetNodeSpecifier(value); }
    }

    private INode Node { get; set; }

    #endregion Private Properties

    #region Private Fields

    private readonly IAddressSpace _addressSpace;

    private readonly ILogger _logger;

    #endregion Private Fields

    #region Constructor

    /// <summary>
    /// Initializes a new <see cref="BrowseActivity"/>.
    /// </summary>
    /// <param name="addressSpace">The reference of address space in the information model.</param>
    /// <param name="specifier">The <see cref="BrowseSpecifier"/> object.</param>
    /// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
    /// <param name="logger">The reference to the logger.</param>
    public BrowseActivity(IAddressSpace addressSpace, BrowseSpecifier specifier, IAsyncResult asyncResult,
        ILogger logger) : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        // The constructor reads specifier.Id and specifier.CallContext before this body runs, so a
        // null specifier throws here instead of inside Invoke.
        _addressSpace = addressSpace;
        Specifier = specifier;
        _logger = logger;
    }

    #endregion Constructor

    #region Public Method

    /// <summary>
    /// Runs the steps to perform the browse operation on the Information Model.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // Get the node at the specified path.
            Node = _addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);

            // The "as" cast gives null for any item that is not an IReference, so the list can
            // contain null entries.
            var references = Node.GetAllReferences(Specifier.CallContext, Specifier.Filter).
                Select(reference => reference as IReference).ToList();

            // Returns a copy of four node fields rather than the live node, together with the
            // references.
            BrowseResult result = new BrowseResult(Target, new Status(null, StatusType.Good, true), 
                new Velledex.CCS.InformationModel.Data.Node{NodeId = Node.NodeId, BrowseName = Node.BrowseName, BrowsePath = Node.BrowsePath, TypeDefinition = Node.TypeDefinition }, references);
            Result = result;
        }
        catch (StatusException exception)
        {
            // A StatusException carries its own status; node and references are null on every
            // failure path.
            BrowseResult result = new BrowseResult(Target, exception.Status, null, null);
            Result = result;

            var e = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            e.ExtendedProperties.Add("Activity", this);
            e.ExtendedProperties.Add("Exception", exception);
            _logger.Log(e);
        }
        catch (Exception unhandledException)
        {
            // Unexpected errors are reported with the General code and an unsuccessful status
            // instead of being rethrown.
            BrowseResult result = new BrowseResult(Target, new Status(StatusCodes.InformationModelStatus.General, StatusType.Good, false), null, null);
            Result = result;

            var e = new LogEntry("Unhandled exception occurred while executing RunAsync() for browse activity.",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            e.ExtendedProperties.Add("Activity", this);
            e.ExtendedProperties.Add("Exception", unhandledException);
            _logger.Log(e);
        }

        // Runs on success and after either catch, so the callback is always signalled exactly once
        // unless logging itself throws.
        RaiseCompleted();
    }

    #endregion Public Method
}
