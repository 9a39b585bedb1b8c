/*
 * A changeable view node that also scans devices and drives device communication asynchronously.
 * Sending a request, sending a raw request, pausing polling and resuming polling each follow the
 * Begin/End pattern. The IAsyncResult that a Begin method returns goes to the matching End method,
 * which yields that operation's result.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IDeviceCommandService:IChangeableViewNode,IViewNode,INode,IDeviceScanner
{
	IAsyncResult BeginSendComm(SendCommRequestSpecifier specifier, AsyncCallback callback, object state);

	SendCommRequestResult EndSendComm(IAsyncResult asyncResult);

	IAsyncResult BeginSendRawComm(SendRawCommRequestSpecifier specifier, AsyncCallback callback, object state);

	/// <summary>
	/// A raw send returns the general SendRequestResult, not a SendCommRequestResult.
	/// </summary>
	SendRequestResult EndSendRawComm(IAsyncResult asyncResult);

	/// <summary>
	/// Polling control takes only a call context, with no specifier.
	/// </summary>
	IAsyncResult BeginPausePolling(CallContext context, AsyncCallback callback, object state);

	PausePollingResult EndPausePolling(IAsyncResult asyncResult);

	IAsyncResult BeginResumePolling(CallContext context, AsyncCallback callback, object state);

	ResumePollingResult EndResumePolling(IAsyncResult asyncResult);
}
