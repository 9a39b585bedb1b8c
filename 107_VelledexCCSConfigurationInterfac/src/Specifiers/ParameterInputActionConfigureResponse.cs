using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an input response to an input action request
    /// </summary>
    public class ParameterInputActionConfigureResponse
	{
		private ParameterInputActionResponseCode _responseCode;

        /// <summary>
        /// Gets the input response code
        /// </summary>
        public ParameterInputActionResponseCode ResponseCode
		{
			get
			{
				return _responseCode;
			}
			private set
			{
				_responseCode = value;
			}
		}

		/// <summary>
		/// The object is immutable: the code is set only here.
		/// </summary>
		public ParameterInputActionConfigureResponse(ParameterInputActionResponseCode responseCode)
		{
			ResponseCode = responseCode;
		}
	}
}
