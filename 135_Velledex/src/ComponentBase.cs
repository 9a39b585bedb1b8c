using Velledex.VELRANEX.Common.Data.Command;
using Velledex.VELRANEX.Common.Data.ReferenceIdentifier;
using Velledex.VELRANEX.Common.Data.SendRequest;

/// <summary>
/// Empty base kept as a common type.
/// </summary>
public abstract class ComponentBase
{
}
