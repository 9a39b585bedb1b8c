using System.Collections.Generic;
using System.Diagnostics;
using Velledex.VELRANEX.Common.Logging.Interfaces;
using Velledex.VELRANEX.Configuration.EddWrapper.Interop;
using Velledex.VELRANEX.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.VELRANEX.Fdi.Core;

namespace Velledex.VELRANEX.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
	/// <summary>
	/// Passes the user's answer to an acknowledgement prompt back to the wrapper's builtin
	/// callback.
	/// </summary>
	public class AcknowledgeResponseCallback : IUIBuiltinCallback
	{
		private readonly WrapperBuiltinUIResponseCallback _wrapperAcknowledgeCallback;
		private readonly ILogger _logger;

		public AcknowledgeResponseCallback(ref WrapperBuiltinUIResponseCallback wrapperAcknowledgeCallback, ILogger logger)
		{
			_wrapperAcknowledgeCallback = wrapperAcknowledgeCallback;
			_logger = logger;
		}

		public void UserResponse(bool bAborted, object data)
		{
			WrapperBuiltinCompletionState completionState;

			if (bAborted)
			{
				completionState = WrapperBuiltinCompletionState.Aborted;
			}
			else
			{
				completionState = WrapperBuiltinCompletionState.CompletedSuccessfully;
			}

			_logger.Log(new LogEntry($"AcknowledgeResponse state: {completionState.ToString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));

			// Any answer other than abort counts as successful completion; the data argument is
			// ignored and null is always sent.
			_wrapperAcknowledgeCallback.BuiltinAcknowledgement(completionState, null);
		}
	}
}
