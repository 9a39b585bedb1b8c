using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Validator.Interfaces
{
    /// <summary>
    /// Checks a request before the communication manager queues it; a refused request throws
    /// StatusException, which the manager returns as the request's status.
    /// </summary>
    public class RequestValidator
    {
        private readonly LockAwareSenderBase _lockChecker;

        public RequestValidator(LockAwareSenderBase lockChecker)
        {
            _lockChecker = lockChecker;
        }

        public void ValidateRequest(SpecifierBase specifier)
        {
            _lockChecker.Validate(specifier);
        }
    }

    /// <summary>
    /// A check of a device's communication lock before something is sent to it.
    /// </summary>
    public abstract class LockAwareSenderBase
    {
        public abstract void Validate(SpecifierBase sendSpec);
    }
}
