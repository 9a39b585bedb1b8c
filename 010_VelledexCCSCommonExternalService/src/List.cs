/*
 * A variable container kind that adds no members of its own.
 */
#region Using Directives


#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public class List : VariableContainer
    {
    }
}
