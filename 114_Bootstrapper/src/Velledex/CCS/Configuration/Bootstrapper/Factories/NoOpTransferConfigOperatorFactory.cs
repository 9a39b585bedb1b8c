/*
 * Ignores the workspace, source view, destination view and call context, and returns a new
 * StubTransferConfigOperator on each call.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class NoOpTransferConfigOperatorFactory : ITransferConfigOperatorFactory
    {
        public ITransferConfigOperator Create(WorkspaceId workspaceId, IView source, IView destination, CallContext context)
        {
            return new StubTransferConfigOperator();
        }
    }
}
