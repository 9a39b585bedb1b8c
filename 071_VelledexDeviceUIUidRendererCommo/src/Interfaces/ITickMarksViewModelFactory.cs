/*
 * Creates ITickMarksViewModel instances through one parameterless method.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface ITickMarksViewModelFactory
    {
        ITickMarksViewModel Create();
    }
}
