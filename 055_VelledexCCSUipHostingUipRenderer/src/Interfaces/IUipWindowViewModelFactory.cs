/*
 * Creates the window shell view model for one UIP instance from its system, its contexts, the
 * closing and error callbacks, the launcher, the launch source and an internal lock manager.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Dtm.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipWindowViewModelFactory
	{
		IUipWindowShellViewModel Create(SystemId systemId, IUipInstanceId uipInstanceId, Context context, CallContext callContext, IUipClosingCallback uipClosingCallback, IUipErrorCallback uipErrorCallback, IUipLauncher uipLauncher, LaunchSource launchSource, ILockManager internalLockManager);
		/// <summary>
		/// Same as the first overload plus a UIP label; with the first overload the implementation
		/// decides the label.
		/// </summary>
		IUipWindowShellViewModel Create(SystemId systemId, IUipInstanceId uipInstanceId, Context context, CallContext callContext, IUipClosingCallback uipClosingCallback, IUipErrorCallback uipErrorCallback, IUipLauncher uipLauncher, LaunchSource launchSource, ILockManager internalLockManager, string uipLabel);
	}
}
