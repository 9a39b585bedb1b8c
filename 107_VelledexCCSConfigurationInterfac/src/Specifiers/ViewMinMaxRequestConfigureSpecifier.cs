using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an action request that requests the minimum or maximum value for an action request ID
    /// </summary>
    public class ViewMinMaxRequestConfigureSpecifier
	{
		private ActionId _actionId;
		private object _clientState;
		private ViewMinMaxTypeEnum _viewMinMaxType;
		private IViewMinMaxResponseConfigureCallback _responseCallback;

        /// <summary>
        /// Gets the action request ID whose minimum or maximum value is requested
        /// </summary>
        public ActionId ActionId
		{
			get
			{
				return _actionId;
			}
			set
			{
				_actionId = value;
			}
		}

        /// <summary>
        /// Gets a value that is returned with the response to the request
        /// </summary>
        public object ClientState
		{
			get
			{
				return _clientState;
			}
			// Because the setter is public, the value returned with the response is whatever was
			// assigned last, not necessarily the constructor argument.
			set
			{
				_clientState = value;
			}
		}

        /// <summary>
        /// Gets the type of response minimum or maximum value requested
        /// </summary>
        public ViewMinMaxTypeEnum ViewMinMaxType
		{
			get
			{
				return _viewMinMaxType;
			}
			set
			{
				_viewMinMaxType = value;
			}
		}

        /// <summary>
        /// Gets the function to be called with the provided minimum or maximum value
        /// </summary>
        public IViewMinMaxResponseConfigureCallback ResponseCallback
		{
			get
			{
				return _responseCallback;
			}
			// The callback can be replaced or set to null after construction; the callback held
			// when the response is produced is the one that applies.
			set
			{
				_responseCallback = value;
			}
		}

		/// <summary>
		/// Unlike the other specifiers, this class does not derive from
		/// BaseRequestConfigureSpecifier and carries only an action ID. Its setters are public, so
		/// every field can be replaced after construction.
		/// </summary>
		public ViewMinMaxRequestConfigureSpecifier(ActionId actionId, object clientState, ViewMinMaxTypeEnum viewMinMaxType, IViewMinMaxResponseConfigureCallback responseCallback)
		{
			ActionId = actionId;
			ClientState = clientState;
			ViewMinMaxType = viewMinMaxType;
			ResponseCallback = responseCallback;
		}
	}
}
