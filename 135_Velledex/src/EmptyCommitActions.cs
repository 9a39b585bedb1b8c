/*
 * Implements ICommitActions with a post-commit step that does nothing.
 */
using Velledex.CCS.Fdi.Core;

public class EmptyCommitActions
	: ICommitActions
{
	public void ExecutePostActions(IOnlineDataSource onlineDataSource, CallHandleContext context)
	{
	}
}
