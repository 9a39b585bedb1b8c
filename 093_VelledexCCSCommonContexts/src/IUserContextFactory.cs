/*
 * Produces user contexts on demand; what each returned instance holds depends on the
 * implementation.
 */
namespace Velledex.CCS.Common.Contexts
{
    public interface IUserContextFactory
    {
        IUserContext CreateUserContext();
    }
}
