/*
 * Transfers configuration asynchronously: BeginTransferConfig starts from a specifier, and
 * EndTransferConfig takes its IAsyncResult and returns the result.
 */
using System;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

public interface IConfigTransfer
{
	IAsyncResult BeginTransferConfig(TransferConfigSpecifier specifier, AsyncCallback callback, object state);

	TransferConfigResult EndTransferConfig(IAsyncResult asyncResult);
}
