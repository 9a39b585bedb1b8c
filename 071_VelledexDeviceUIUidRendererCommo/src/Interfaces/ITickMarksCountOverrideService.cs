/*
 * Contract returning one integer count of major tick marks.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface ITickMarksCountOverrideService
    {
        int GetMajorTickMarksCount();
    }
}
