/*
 * A chart source UID item with the same line style, vertical axis, action lists, text and flags as
 * a waveform, plus the member parameters it draws on.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidSource : IUidBase
    {
        SingleResult<bool> GetEmphasis();
        SingleResult<uint> GetLineColor();
        SingleResult<LineTypeEnum> GetLineType();
        SingleResult<IUidAxis> GetVerticalAxis();
        ResultList<IUidAction> GetInitActionList();
        ResultList<IUidAction> GetRefreshActionList();
        ResultList<IUidAction> GetExitActionList();
        /// <summary>
        /// Unlike IUidBaseWaveform, a source exposes its members as IUidMemberParameter items.
        /// </summary>
        ResultList<IUidMemberParameter> GetMemberParameterList();
        SingleResult<bool> GetValidity();
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<string> GetMemberHelp();
        SingleResult<string> GetMemberDescription();
        SingleResult<string> GetName();
        SingleResult<bool> GetVisibility();
    }
}
