namespace Velledex.CCS.Common.Data.Enumeration
{
    /// <summary>
    /// An undescribed enumerated item class which just keeps the response
    /// of a get enum without dereferencing the description and help.
    /// </summary>
    public class UndescribedEnumeratedItem
    {
		/// <summary>
		/// Holds only the raw value and does not derive from EnumeratedItem. No description or help
		/// is looked up or stored.
		/// </summary>
		uint itemValue;

		/// <summary>
		/// Value for this enumeration item
		/// </summary>
		public uint Value
		{
            get { return itemValue; }
            private set
            {
                itemValue = value;
            }
        }

        /// <summary>
        /// The Value Constructor
        /// </summary>
        /// <param name="value">Enumeration value</param>
        public UndescribedEnumeratedItem(
            uint value)
		{
            Value = value;
		}
    }
}
