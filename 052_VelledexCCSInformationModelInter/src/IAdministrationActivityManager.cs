/*
 * Declares Begin/End asynchronous pairs for two access-control administration operations, each End
 * taking the IAsyncResult from its own Begin and returning that operation's typed result.
 */
namespace Velledex.CCS.InformationModel.Interfaces
{
    using System;

    using Results;

    using Specifiers;

    public interface IAdministrationActivityManager
    {
        IAsyncResult BeginDeleteAccessControl(DeleteAccessControlSpecifier deleteAccessControlSpecifier, AsyncCallback callback, object state);
        DeleteAccessControlResult EndDeleteAccessControl(IAsyncResult ar);
        IAsyncResult BeginBreakLockAccessControl(BreakLockAccessControlSpecifier breakLockSpecifier, AsyncCallback callback, object state);
        BreakLockAccessControlResult EndBreakLockAccessControl(IAsyncResult ar);
    }
}
