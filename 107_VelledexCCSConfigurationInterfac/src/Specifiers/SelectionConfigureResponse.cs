using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies a selection response with abort code and item index to an input action request
    /// </summary>
    public class SelectionConfigureResponse
	{
		private AbortTypeEnum _abort;
		private uint _index;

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
        /// Gets the index of the selected item
        /// </summary>
        public uint Index
		{
			get
			{
				return _index;
			}
			private set
			{
				_index = value;
			}
		}

		/// <summary>
		/// Both values are set only here. Nothing checks that index matches a
		/// SelectionConfigureItem.Index that was offered.
		/// </summary>
		public SelectionConfigureResponse(AbortTypeEnum abort, uint index)
		{
			Abort = abort;
			Index = index;
		}
	}
}
