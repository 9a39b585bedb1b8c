/*
 * Message registry keyed by error code: register a message, unregister it, and look up the message
 * for a code.
 */
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipErrorCodeMessageService
	{
		void RegisterMessage(UipErrorCodes errorCode, string errorMessage);
		void UnregisterMessage(UipErrorCodes errorCode);
		string GetErrorMessage(UipErrorCodes errorCode);
	}
}
