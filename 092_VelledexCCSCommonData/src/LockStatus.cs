/*
 * Pairs a lock flag with a user context; both are freely settable.
 */
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Common.Data
{
    public class LockStatus
    {
        public bool IsLocked { get; set; }

        public IUserContext UserContext { get; set; }
    }
}
