using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Reads the value of a variable based on device ID
/// </summary>
public interface IDeviceValueReader : IDisposable
{
    /// <summary>
    /// Supplies the device workspace that this reader uses; the reader is disposable, so its owner
    /// must dispose of it.
    /// </summary>
    void SetDeviceWorkspace(Velledex.CCS.Fdi.Core.IDeviceWorkspace deviceWorkspace);

    /// <summary>
    /// Gets the value of the specified variable.
    /// </summary>
    /// <param name="systemId">The system identifier.</param>
    /// <param name="variableReferenceIdentifier">The variable reference identifier.</param>
    /// <param name="context">Call handler context.</param>
    object ReadValue(SystemId systemId, IdedValueItemReferenceIdentifier variableReferenceIdentifier, Velledex.CCS.Fdi.Core.CallHandleContext context);
}
