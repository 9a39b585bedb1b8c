/*
 * A functional group node that lists the functional groups nested beneath it.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IFunctionalGroup : IBaseNode
    {
        ResultList<IFunctionalGroup> GetFunctionalGroups();
    }
}
