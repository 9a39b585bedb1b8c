/*
 * Shared contract for parameter-like nodes: reading a value, fresh or bounded by a maximum age,
 * writing a value, and listing the write-as-one parameters and the pre-edit, post-edit and refresh
 * actions.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IParameterBase : IBaseNode
    {
        SingleResult<object> GetValue();

        SingleResult<object> GetValue(int maxAge);

        SingleResult<string> SetValue(object value);

        ResultList<IWriteAsOneParameter> GetAllWriteAsOneParameters();

        ResultList<IAction> GetPreEditActionList();

        ResultList<IAction> GetPostEditActionList();

        ResultList<IAction> GetRefreshActionList();
    }
}
