using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an abort response to an input action request
    /// </summary>
    public class SimpleActionConfigureResponse
	{
		private AbortTypeEnum _abort;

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
		/// The abort type is set only here, so the response cannot be changed after it is built.
		/// </summary>
		public SimpleActionConfigureResponse(AbortTypeEnum abort)
		{
			Abort = abort;
		}
	}
}
