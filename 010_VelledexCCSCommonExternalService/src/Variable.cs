/*
 * A concrete parameter that adds nothing to its inherited name and state.
 */
#region Using Directives


#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public class Variable : Parameter
    {
    }
}
