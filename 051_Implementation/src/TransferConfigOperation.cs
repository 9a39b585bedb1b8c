/*
 * Groups a transfer-config specifier, its transfer context and the AsyncResult that will carry the
 * TransferConfigResult, so they move together as one object. All three are set once by the
 * constructor.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class TransferConfigOperation
{
	public TransferConfigSpecifier Specifier { get; private set; }

	public IConfigTransfer TransferContext { get; private set; }

	public AsyncResult<TransferConfigResult> AsyncResult { get; private set; }

	public TransferConfigOperation(TransferConfigSpecifier specifier, IConfigTransfer transferContext, AsyncResult<TransferConfigResult> asyncResult)
	{
		Specifier = specifier;
		TransferContext = transferContext;
		AsyncResult = asyncResult;
	}
}
