/*
 * Settable legend and member label and help strings for a source parameter.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface ISourceParameter
    {
        string LegendLabel { get; set; }

        string LegendHelp { get; set; }

        string MemberDescription { get; set; }

        string MemberHelp { get; set; }
    }
}
