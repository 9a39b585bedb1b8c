/*
 * A functional group at the top level of a block that can also return its UID.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface ITopLevelFunctionalGroup : IFunctionalGroup
    {
        SingleResult<IUid> GetUid();
    }
}
