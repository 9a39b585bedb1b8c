/*
 * Creates a transfer operator for a workspace id between a source view and a destination view.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public interface ITransferConfigOperatorFactory
    {
        ITransferConfigOperator Create(WorkspaceId workspaceId, IView source, IView destination, CallContext context);
    }
}
