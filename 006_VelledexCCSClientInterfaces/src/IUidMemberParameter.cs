/*
 * A UID parameter that IUidSource lists as a member, adding member and legend help text and a
 * value read for the source.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidMemberParameter : IUidParameter
    {
        SingleResult<string> GetMemberHelp();

        SingleResult<string> GetMemberDescription();

        SingleResult<string> GetLegendLabel();

        SingleResult<string> GetLegendHelp();

        SingleResult<object> GetValueForSource();
    }
}
