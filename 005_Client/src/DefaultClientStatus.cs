using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

/// <summary>
/// Status that every client operation starts with: a successful, informational status whose success
/// flag is true.
/// </summary>
public class DefaultClientStatus : Status
{
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultClientStatus"/> class.
    /// </summary>
    public DefaultClientStatus()
        : base(ClientStatus.Success, StatusType.Information, true)
    { }
}
