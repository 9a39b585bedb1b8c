/*
 * A generic node whose children are generic nodes too, so a tree walk can recurse.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IGenericNode : IBaseNode
    {
        ResultList<IGenericNode> GetChildren();
    }
}
