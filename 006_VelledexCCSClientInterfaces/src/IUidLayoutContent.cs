/*
 * Content of a general layout: a list of child UID items, label, help, validity, review and
 * visibility, and six action lists paired as pre and post for edit, read and write.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidLayoutContent : IUidContent
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        SingleResult<bool> GetReview();
        ResultList<IUidBase> GetItems();

        ResultList<IUidAction> GetPreEditActionList();

        ResultList<IUidAction> GetPostEditActionList();

        ResultList<IUidAction> GetPreReadActionList();

        ResultList<IUidAction> GetPostReadActionList();

        ResultList<IUidAction> GetPreWriteActionList();

        ResultList<IUidAction> GetPostWriteActionList();

        SingleResult<bool> GetVisibility();
    }
}
