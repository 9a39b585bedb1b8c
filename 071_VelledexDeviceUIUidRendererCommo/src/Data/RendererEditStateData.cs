/*
 * Renderer data that tells whether editing is on; the constructor sets the flag once and it is
 * read-only afterwards.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    public class RendererEditStateData : IRendererData
    {
        public RendererEditStateData(bool editing)
        {
            IsEditing = editing;
        }

        public bool IsEditing
        {
            get; private set;
        }
    }
}
