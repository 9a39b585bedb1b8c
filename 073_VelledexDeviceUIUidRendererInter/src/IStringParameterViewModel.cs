/*
 * A parameter view model for strings, with a settable mask format.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IStringParameterViewModel : IParameterViewModel
    {
        string MaskFormat { get; set; }
    }
}
