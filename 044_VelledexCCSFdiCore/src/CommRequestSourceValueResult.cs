using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
	/// <summary>
	/// Value holding the result of a CommRequest.
	/// Structure:
	/// ReferenceIdentifier - the DdItemReferenceIdentifier of the requested item
	/// Value - the sourceValue
	/// </summary>
	public class CommRequestSourceValueResult
    {
		/// <summary>
		/// The reference is fixed after construction, while SourceValue has a public setter and may
		/// be replaced later.
		/// </summary>
		public DdItemReferenceIdentifier ReferenceIdentifier { get; private set; }
		public SourceValue SourceValue { get; set; }

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="referenceIdentifier">The <see cref="DdItemReferenceIdentifier"/>.</param>
		/// <param name="sourceValue">The <see cref="SourceValue"/> of the <see cref="ReferenceIdentifier"/>.</param>
		public CommRequestSourceValueResult(DdItemReferenceIdentifier referenceIdentifier, SourceValue sourceValue)
		{
			// Neither argument is checked, so a null reference or value is stored as given.
			ReferenceIdentifier = referenceIdentifier;
			SourceValue = sourceValue;
		}
    }
}
