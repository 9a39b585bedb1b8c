using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// Carries the value an operator entered at an input prompt back to the waiting method. A
    /// numeric or string prompt gets its value converted to the requested type first (the UI may
    /// answer with text); other prompt types pass the value unchanged.
    /// </summary>
    public class ValueResponseConfigureCallback : IInputResponseConfigureCallback
    {
        private readonly IUIBuiltinCallback _valueCallback;
        private readonly InputRequestValueType _valueType;
        private readonly ILogger _logger;
        private readonly IActionHandler _actionHandler;
        private readonly CallHandleContext _context;

        public ValueResponseConfigureCallback(ref IUIBuiltinCallback valueCallback, InputRequestValueType valueType, ILogger logger, IActionHandler actionHandler, CallHandleContext context)
        {
            _valueCallback = valueCallback;
            _valueType = valueType;
            _logger = logger;
            _actionHandler = actionHandler;
            _context = context;
        }

        public IAsyncResult BeginRespondAction(
          InputConfigureResponse actionResponse,
          AsyncCallback callback,
          object state)
        {
            _actionHandler.LeaveInputRequest(_context);
            // As for the selection response, the abort type is recorded before the method resumes.
            _actionHandler.SetAbortType(_context, actionResponse.Abort);
            bool aborted = actionResponse.Abort != AbortTypeEnum.None;
            object value = actionResponse.Value;
            if (!aborted && value != null)
            {
                try
                {
                    value = ConvertToRequestedType(value);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    // A value that does not fit the prompt's type is answered as an abort rather
                    // than handed to the method with the wrong type.
                    var entry = new LogEntry("Input response value does not match the requested type.",
                        new List<string> { "General", "BuiltinSupport" }, null, TraceEventType.Warning);
                    entry.ExtendedProperties.Add("ValueType", _valueType);
                    entry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(entry);
                    aborted = true;
                }
            }

            _valueCallback.UserResponse(aborted, value);
            AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
            // The result completes synchronously, so EndRespondAction never blocks.
            asyncResult.SetAsCompleted(new Status(null, StatusType.Succeeded, true), null, true);
            return asyncResult;
        }

        public Status EndRespondAction(IAsyncResult ar) => ((AsyncResult<Status>)ar).EndInvoke();

        private object ConvertToRequestedType(object value)
        {
            switch (_valueType)
            {
                case InputRequestValueType.ValueTypeInteger:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case InputRequestValueType.ValueTypeUnsigned:
                    return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                case InputRequestValueType.ValueTypeFloat:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case InputRequestValueType.ValueTypeString:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }
    }
}
