/*
 * CallContext.Equals calls IsEqual, so each implementation defines when two user contexts match.
 */
namespace Velledex.CCS.Common.Contexts
{
    public interface IUserContext
    {
        bool IsEqual( IUserContext other );
    }
}
