/*
 * Passes the user's answer to an acknowledge prompt back to the wrapper. UserResponse maps the
 * abort flag to a wrapper completion state, logs that state and hands it to the callback given at
 * construction.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperXP.Common.Interfaces.EddWrapper;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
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

			// Any abort maps to Aborted, and every other response counts as CompletedSuccessfully,
			// whatever data holds.
			if (bAborted)
			{
				completionState = WrapperBuiltinCompletionState.Aborted;
			}
			else
			{
				completionState = WrapperBuiltinCompletionState.CompletedSuccessfully;
			}

			_logger.Log(new LogEntry($"AcknowledgeResponse state: {completionState.ToString()} ", new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));

			// The data argument of UserResponse is not forwarded, and null goes in its place.
			_wrapperAcknowledgeCallback.BuiltinAcknowledgement(completionState, null);
		}
	}
}
