using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// The top-level renderer of a bulk-edit screen; the screens drive it as any UID renderer.
    /// </summary>
    public interface IBulkEditUidRenderer : IUidRenderer
    {
    }
}
