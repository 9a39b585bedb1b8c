/*
 * Invalidates the parameter cache behind a view node. The code resolves the node and calls its
 * configuration manager's Begin and End pair back to back, so the work finishes before Invoke
 * returns. The inner method sets Result and raises completion itself on both success and failure.
 * Invoke's catch blocks report a failure status with a null code for anything thrown outside that
 * inner try.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Unlike the read activities, nothing is left pending after Invoke; the result is set and
/// completion raised on the calling thread.
/// </summary>
public class InvalidateParameterCacheActivity : NodeActivityBase
{
    private readonly IAddressSpace m_addressSpace;
    private readonly ILogger m_logger;

    private InvalidateParameterCacheSpecifier Specifier
    {
        get { return base.Specifier as InvalidateParameterCacheSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    public InvalidateParameterCacheActivity(IAddressSpace addressSpace, InvalidateParameterCacheSpecifier specifier, IAsyncResult invokeResult, ILogger logger)
        : base(invokeResult, specifier.Id, specifier.CallContext)
    {
        m_addressSpace = addressSpace;
        Specifier = specifier;
        m_logger = logger;
    }

    public override void Invoke()
    {
        try
        {
            InvalidateParameterCache(Specifier, m_addressSpace);
        }
        catch (StatusException ex)
        {
            // This path ignores the exception's own status and reports a null code with success
            // false.
            Result = new InvalidateParameterCacheResult(Target, new Status(null, default(StatusType), false));

            m_logger.Log(new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });

            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Same failure result as the StatusException branch, differing only in the logged
            // message.
            Result = new InvalidateParameterCacheResult(Target, new Status(null, default(StatusType), false));

            m_logger.Log(new LogEntry("Unhandled exception occurred while executing RunAsync() for InvalidateParameterCache activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });

            RaiseCompleted();
        }
    }

    /// <summary>
    /// Turns every outcome of the cache invalidation into a status, then publishes the result and
    /// raises completion once at the end.
    /// </summary>
    private void InvalidateParameterCache(InvalidateParameterCacheSpecifier specifier, IAddressSpace addressSpace)
    {
        Status status;
        try
        {
            // The "as" cast yields null for a node that is not an IViewNode; the next access then
            // throws NullReferenceException, which the general catch reports as a failure.
            var viewNode = addressSpace.GetNode(specifier.NodeRelativePath, specifier.CallContext) as IViewNode;
            
            // Fully qualified because the imported specifier namespace has a type of the same
            // name; the configuration-layer specifier carries only the call context.
            var configurationSpecifier = new Velledex.CCS.Configuration.Interfaces.Specifiers.InvalidateParameterCacheSpecifier(specifier.CallContext);
            // The callback is empty and the state null because End is called right away and, as
            // with any Begin/End pair, blocks until the operation completes.
            var result = viewNode.ConfigurationManager.BeginInvalidateParameterCache(configurationSpecifier, state => { }, null);
            viewNode.ConfigurationManager.EndInvalidateParameterCache(result);

            // Success is reported with a null code and the default status type.
            status = new Status(null, default(StatusType), true);
        }
        catch (StatusException ex)
        {
            // The exception's status is passed on unchanged to the result.
            status = ex.Status;

            m_logger.Log(new LogEntry("InvalidateParameterCache() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }
        catch (Exception ex)
        {
            status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            m_logger.Log(new LogEntry("Unhandled exception occurred while executing InvalidateParameterCache() for unlock activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error) { ExtendedProperties = { { "Activity", this }, { "Exception", ex } } });
        }
        // Reached after success or either catch, so a result is published in all three cases.
        Result = new InvalidateParameterCacheResult(Target, status);
        RaiseCompleted();
    }

}
