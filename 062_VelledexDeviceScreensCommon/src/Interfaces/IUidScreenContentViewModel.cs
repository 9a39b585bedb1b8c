/*
 * Joins the UID content and sub-window contracts for a screen, exposing its renderer, busy flag
 * and node alongside refresh, revert and close operations.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidScreenContentViewModel : IUidContentViewModel, ISubWindowContent
    {
        bool IsBusy { get; }

        IUidRenderer UidRendererViewModel { get; }

        object GetNode();

        bool CanClose();

        void Refresh();

        void Revert();

        void PreProcess();

        void UpdateActionsButton();

        /// <summary>
        /// This follows the Begin/End pattern: the IAsyncResult returned here is passed to
        /// EndClose, which yields the Status.
        /// </summary>
        IAsyncResult BeginClose(AsyncCallback callback, object state);

        Status EndClose(IAsyncResult ar);
    }
}
