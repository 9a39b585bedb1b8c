/*
 * Declares an empty abstract base class with no fields, methods or state.
 */
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;

/// <summary>
/// Being abstract, it can only be instantiated through a derived class.
/// </summary>
public abstract class ComponentBase
{
}
