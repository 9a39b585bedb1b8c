using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;

/// <summary>
/// Synchronous read activity
/// </summary>
public class SynchronousReadActivity : ReadActivity
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SynchronousReadActivity" /> class.
    /// </summary>
    /// <param name="addressSpace">The address space.</param>
    /// <param name="readSpecifier">The read specifier.</param>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <param name="logger">The logger.</param>
    public SynchronousReadActivity(IAddressSpace addressSpace, ReadSpecifier readSpecifier, IAsyncResult asyncResult, ILogger logger) : base(addressSpace, readSpecifier, asyncResult, logger)
    {
        // The read behaviour is inherited unchanged.
        IsCompleted = false;
    }
}
