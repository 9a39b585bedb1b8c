/*
 * Renderer data that carries the IUidBase for a subwindow; the value is stored at construction
 * without a null check and cannot be changed later.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    public class RendererSubwindowData : IRendererData
    {
        public RendererSubwindowData(IUidBase uid)
        {
            UidData = uid;
        }

        public IUidBase UidData
        {
            get; private set;
        }
    }
}
