using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an abort response and value response to an input action request
    /// </summary>
    public class InputConfigureResponse
	{
		private AbortTypeEnum _abort;
		private object _value;

        /// <summary>
        /// Gets the response abort type
        /// </summary>
        public AbortTypeEnum Abort
		{
			get
			{
				return _abort;
			}
			private set
			{
				_abort = value;
			}
		}

        /// <summary>
        /// Gets the action response value
        /// </summary>
        public object Value
		{
			get
			{
				return _value;
			}
			private set
			{
				_value = value;
			}
		}

		/// <summary>
		/// The value is held as object and not checked against the request's ValueType or
		/// ValueSize. A null value is stored as given.
		/// </summary>
		public InputConfigureResponse(AbortTypeEnum abort, object value)
		{
			Abort = abort;
			Value = value;
		}
	}
}
