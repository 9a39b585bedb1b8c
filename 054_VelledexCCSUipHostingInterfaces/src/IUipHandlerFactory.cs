/*
 * Builds an IUipHandler from device, UIP Guid, contexts, label and launch source, plus the lock
 * manager and launcher handed in; UipLauncherFactory is settable.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;

    public interface IUipHandlerFactory
    {
        IUipLauncherFactory UipLauncherFactory { get; set; }
        IUipHandler Create(SystemId systemId, Guid uipId, UipContext context, CallContext callContext, string label, LaunchSource launchSource, ILockManager internalLockManager, IUipLauncher uipLauncher);
    }
}
