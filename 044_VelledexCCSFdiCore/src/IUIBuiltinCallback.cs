/*
 * Receives the user's answer to a UI builtin, or the notice that it was aborted.
 */
namespace Velledex.CCS.Fdi.Core
{
    public interface IUIBuiltinCallback
    {
        void UserResponse(bool bAborted, object data);
    }
}
