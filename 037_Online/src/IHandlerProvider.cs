using Velledex.CCS.Common.Data;

/// <summary>
/// Provides the handler for a system.
/// </summary>
public interface IHandlerProvider
{
    /// <summary>
    /// The handler is looked up per system identifier, so each system can have its own request and
    /// response handling.
    /// </summary>
    IWriteHandler GetHandlerFor(SystemId systemId);
}
