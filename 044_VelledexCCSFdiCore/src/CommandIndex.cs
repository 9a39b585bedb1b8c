using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
	/// <summary>
	/// The Index Reference item id is the item id to write as the index value.
	/// The Index Value is the value to write to the index reference.
	/// </summary>
    public class CommandIndex
    {
		/// <summary>
		/// Item written as the index before the command is sent; the setters are private, so both
		/// values are fixed after construction.
		/// </summary>
		public IdedValueItemReferenceIdentifier IndexRefId { get; private set; }
		public uint IndexValue { get; private set; }

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="indexRefId">The Index Reference item id is the item id to write as the index value.</param>
		/// <param name="indexValue">The Index Value is the value to write to the index reference.</param>
		public CommandIndex(IdedValueItemReferenceIdentifier indexRefId, uint indexValue)
        {
			// Neither value is checked; a null IndexRefId is stored as is.
			IndexRefId = indexRefId;
			IndexValue = indexValue;
        }
    }
}
