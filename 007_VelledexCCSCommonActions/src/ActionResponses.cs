using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Enumeration giving Different abort Types.
    /// </summary>
    public enum AbortTypeEnum
    {
        /// <summary>
        /// No Abort.
        /// </summary>
        None,

        /// <summary>
        /// User Abort.
        /// </summary>
        UserAbort,

        /// <summary>
        /// No User Interface Aborted.
        /// </summary>
        NoUiAbort,

        /// <summary>
        /// Non User Abort.
        /// </summary>
        NonUserAbort,
        AbortAll,
        AbortAllOnAnyAbort,

        // Other spellings of the members above.
        NoAbort = None,
        AbortCurrent = UserAbort,
        Abort = UserAbort,
        UiBuiltin = NoUiAbort,
        Auto = NoUiAbort,
        Skip = NonUserAbort,
    }

    /// <summary>
    /// Class encoding the response to a Simple Action, that allows the Action to be aborted.
    /// </summary>
    public class SimpleActionResponse
    {
        /// <summary>
        /// Instantiate a Simple Action Response.
        /// </summary>
        /// <param name="abort">Abort types for the action.</param>
        public SimpleActionResponse(AbortTypeEnum abort)
        {
            Abort = abort;
        }

        #region Properties
        /// <summary>
        /// The Abort type.
        /// </summary>
        public AbortTypeEnum Abort { get; private set; }
        #endregion
    }

    /// <summary>
    /// Class encoding the response to a Variable input request action.
    /// </summary>
    public class InputLocalResponse
    {
        #region Construction
        /// <summary>
        /// Instantiate a Variable Input Action Response.
        /// </summary>
        /// <param name="abort">Abort types for the action.</param>
        /// <param name="value">The input value to respond to.</param>
        public InputLocalResponse(AbortTypeEnum abort, object value)
        {
            // Abort is stored before the check, but a throw still discards the whole instance.
            Abort = abort;
            // A null value is allowed only when aborting; any abort type other than None may come
            // with no value.
            if (abort == AbortTypeEnum.None && value == null)
            {
                // The parameter name "value" matches the constructor argument so callers see which
                // input was rejected.
                throw new System.ArgumentNullException("value", "value cannot be null if not aborting.");
            }

            // Value is kept even when aborting, so a non-null value may accompany an abort and
            // readers should check Abort first.
            Value = value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Abort type.
        /// </summary>
        public AbortTypeEnum Abort { get; private set; }

        /// <summary>
        /// The variable input response value.
        /// </summary>
        public object Value { get; private set; }
        #endregion
    }

    /// <summary>
    /// Enumeration encoding view Min Max types.
    /// </summary>
    public enum ViewMinMaxTypeEnum
    {
        /// <summary>
        /// View min for xAxis.
        /// </summary>
        XViewMin,

        /// <summary>
        /// View max for xAxis.
        /// </summary>
        XViewMax,

        /// <summary>
        /// View min for Y axis.
        /// </summary>
        YViewMin,

        /// <summary>
        /// View max for Y axis.
        /// </summary>
        YViewMax,
    }

    /// <summary>
    /// Class encoding the response to a View MinMax Action.
    /// </summary>
    public class ViewMinMaxResponse
    {
        #region Construction
        /// <summary>
        /// Instantiate a View Min Max Action Response.
        /// </summary>
        /// <param name="viewMinMaxType">View Type for the action.</param>
        /// <param name="value">The value for this view.</param>
        public ViewMinMaxResponse(ViewMinMaxTypeEnum viewMinMaxType, double value)
        {
            // No check ties the value to the axis or orders min against max; a min above its max
            // is stored as given.
            ViewMinMaxType = viewMinMaxType;
            // Any double is accepted, including NaN and infinities.
            Value = value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The View Min Max type.
        /// </summary>
        public ViewMinMaxTypeEnum ViewMinMaxType { get; private set; }

        /// <summary>
        /// The VIew Min Max value.
        /// </summary>
        public double Value { get; private set; }
        #endregion
    }

    /// <summary>
    /// Enumeration of Parameter Input Action Response codes.
    /// </summary>
    public enum ParameterInputActionResponseCode
    {
        /// <summary>
        /// Response is Success.
        /// </summary>
        Success,

        /// <summary>
        /// Response that User Aborted.
        /// </summary>
        UserAborted,

        /// <summary>
        /// Response that Variable Action Failed.
        /// </summary>
        VariableActionFailed,
        Timeout,
        InvalidReponse,

        // Other spellings of the members above.
        Cancel = UserAborted,
        Complete = Success,
        Abort = UserAborted,
        ActionPerformed = Success,
    }

    /// <summary>
    /// Class encoding a Parameter Input Action Response.
    /// </summary>
    public class ParameterInputActionResponse
    {
        #region Construction
        /// <summary>
        /// Instantiate a Parameter Input Action Response.
        /// </summary>
        /// <param name="reponseCode">Response Code.</param>
        public ParameterInputActionResponse(ParameterInputActionResponseCode reponseCode)
        {
            // Only the code is carried; a failure carries no detail beyond VariableActionFailed.
            ReponseCode = reponseCode;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Response code.
        /// </summary>
        public ParameterInputActionResponseCode ReponseCode { get; private set; }
        #endregion
    }
}
