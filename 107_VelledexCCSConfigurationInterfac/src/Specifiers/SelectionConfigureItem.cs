using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies a selection item
    /// </summary>
    public class SelectionConfigureItem
	{
		private string _item;
		/// <summary>
		/// SelectionConfigureResponse.Index is matched against this value.
		/// </summary>
		private uint _index;

        /// <summary>
        /// Gets the configuration string that is to be displayed as a selection item
        /// </summary>
        public string Item
		{
			get
			{
				return _item;
			}
			private set
			{
				_item = value;
			}
		}

        /// <summary>
        /// Gets the unique index of the item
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
		/// Nothing here checks that index is unique or that item is non-null.
		/// </summary>
		public SelectionConfigureItem(string item, uint index)
		{
			Item = item;
			Index = index;
		}
	}
}
