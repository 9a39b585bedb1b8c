/*
 * Flags whether a group is the parent group box.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IGroupViewModel
    {
        bool IsParentGroupBox { get; set; }
    }
}
