/*
 * Turns a UipErrorCodes value into a readable description string.
 */
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IErrorMessageService
	{
		string GetErrorDescriptionFromErrorCode(UipErrorCodes errorCode);
	}
}
