using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
	/// <summary>
	/// Class holding the <see cref="AttributeSpecifier"/>s and their <see cref="DdItemReferenceIdentifier"/>.
	/// </summary>
	public class EddAttributesSpecifier
	{
		/// <summary>
		/// The sequence is stored as given, not copied or checked, so null or a lazy query passes
		/// through unchanged.
		/// </summary>
		public IEnumerable<AttributeSpecifier> Attributes { get; private set; }
		public CallHandleContext Context { get; }
		public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="ddItemReferenceIdentifier"><see cref="DdItemReferenceIdentifier"/> of the parent.</param>
		/// <param name="attributeSpecifiers"><see cref="IEnumerable{AttributeSpecifier}"/>.</param>
		/// <param name="context">The <see cref="CallHandleContext"/> of the call.</param>
		public EddAttributesSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, IEnumerable<AttributeSpecifier> attributeSpecifiers, CallHandleContext context)
		{
			// Unlike the resolver container, no argument here is checked for null.
			DdItemReferenceIdentifier = ddItemReferenceIdentifier;
			Attributes = attributeSpecifiers;
			Context = context;
		}

		/// <summary>
		/// Wraps the specifier's CallContext together with the call handle, so the handle travels
		/// with the attributes; getAttributesSpecifier must not be null or this throws before the
		/// body runs.
		/// </summary>
		public EddAttributesSpecifier(GetAttributesSpecifier getAttributesSpecifier, uint callHandle) : this(getAttributesSpecifier.DdItemReferenceIdentifier, getAttributesSpecifier.Attributes, new CallHandleContext(callHandle, getAttributesSpecifier.Context))
		{
		}
	}
}
