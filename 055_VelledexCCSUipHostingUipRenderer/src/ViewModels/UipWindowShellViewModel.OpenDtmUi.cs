namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Fdi.Dtm.Ui;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;

    public partial class UipWindowShellViewModel
    {
        /// <summary>
        /// Opens another UIP of this device for the UIP shown here (the frame's OpenDtmUi and OpenDtmUiModal): it is
        /// launched through the launcher as launched by a UIP, with this window's call context, lock manager and
        /// callbacks, and its handler is kept so that CloseDtmUiAsync, its own close and this window's close find it.
        /// Gives the new UIP's instance id (an InvokeId), or null when the launch failed. The style asked for goes
        /// with the launch as its state; the new window shows as the UIP's own information says.
        /// </summary>
        private async Task<object> OpenDtmUiAsync(Guid functionId, UipStyle style)
        {
            var uipInformation = this._uipInformationProvider.GetUipInformation(this._localSystemId, functionId);
            var uipContext = this._context == Context.None ? UipContext.None : this._context == Context.Offline ? UipContext.Offline : UipContext.Online;
            var launchUipSpecifier = new LaunchUipSpecifier(this._localSystemId, uipInformation, uipContext, this._callContext, this, this, uipInformation.Name, LaunchSource.Uip);

            var result = await this._uipLauncher.LaunchAsync(launchUipSpecifier, style, this._lockManager).ConfigureAwait(true);
            if (!result.Status.IsSuccessful || result.UipHandler == null)
            {
                this.Logger.Log(new UipWindowShellLogEntry($"Launching the Uip {functionId} ({style}) failed.", this._localSystemId, this._localUipId, TraceEventType.Error));
                return null;
            }

            lock (this._uipHandlers_Sync)
                this._uipHandlers[result.UipHandler.UipInstanceId] = result.UipHandler;

            return result.UipHandler.UipInstanceId;
        }
    }
}
