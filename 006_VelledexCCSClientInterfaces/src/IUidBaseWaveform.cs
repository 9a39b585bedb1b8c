/*
 * Shared contract for the waveform variants: line colour, type and emphasis, the vertical axis the
 * waveform plots against, handling, validity and visibility, and the label, help, member and
 * legend text shown with it.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidBaseWaveform : IUidBase
    {
        SingleResult<AttributeHandlingEnum> GetHandling();

        SingleResult<bool> GetEmphasis();

        SingleResult<uint> GetLineColor();

        SingleResult<LineTypeEnum> GetLineType();

        SingleResult<IUidAxis> GetVerticalAxis();

        /// <summary>
        /// Action lists are split by phase into init, refresh and exit, each returned as its own
        /// ResultList of IUidAction.
        /// </summary>
        ResultList<IUidAction> GetInitActionList();

        ResultList<IUidAction> GetRefreshActionList();

        ResultList<IUidAction> GetExitActionList();

        SingleResult<bool> GetValidity();

        SingleResult<string> GetLabel();

        SingleResult<string> GetHelp();

        SingleResult<string> GetMemberHelp();

        SingleResult<string> GetMemberDescription();

        SingleResult<string> GetLegendLabel();

        SingleResult<string> GetLegendHelp();

        SingleResult<string> GetName();
        SingleResult<bool> GetVisibility();
    }
}
