/*
 * Declares a source of parameters and actions, each set chosen for a given call context.
 */
#region Using Directives

using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;
#endregion Using Directives

namespace Velledex.CCS.Common.ExternalServices.BlockManagement.Interfaces
{
    public interface IDefaultMenuSupport
    {
        IEnumerable<Parameter> GetParameterSet(CallContext context);

        IEnumerable<Action> GetActionSet(CallContext context);
    }
}
