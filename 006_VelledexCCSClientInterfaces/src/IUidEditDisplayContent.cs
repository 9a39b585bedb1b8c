/*
 * Content of an edit display that splits its parameters into a display list and an edit list, and
 * carries action lists for before and after editing.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidEditDisplayContent : IUidContent
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        ResultList<IUidParameter> GetDisplayParameterList();
        ResultList<IUidParameter> GetEditParameterList();

        ResultList<IUidAction> GetPreEditActionList();

        ResultList<IUidAction> GetPostEditActionList();
        SingleResult<bool> GetVisibility();
    }
}
