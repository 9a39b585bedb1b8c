/*
 * Runs post actions against an online data source within a call context.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface ICommitActions
    {
        void ExecutePostActions(IOnlineDataSource onlineDataSource, CallHandleContext context);
    }
}
