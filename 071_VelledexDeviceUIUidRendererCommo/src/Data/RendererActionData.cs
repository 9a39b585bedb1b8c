/*
 * Renderer data that carries one IUidAction, which is set once at construction.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    public class RendererActionData : IRendererData
    {
        /// <summary>
        /// There is no null check, so a null action is stored and returned as it is.
        /// </summary>
        public RendererActionData(IUidAction action)
        {
            Action = action;
        }

        public IUidAction Action
        {
            get; private set;
        }
    }
}
