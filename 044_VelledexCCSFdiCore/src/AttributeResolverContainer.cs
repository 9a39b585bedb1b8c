using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;

namespace Velledex.CCS.Fdi.Core
{
	/// <summary>
	/// Container to hold the attribute resolver and the attribute specifier for an EDD.
	/// </summary>
	public class AttributeResolverContainer
	{
		/// <summary>
		/// Both properties are set only in the constructor after the null checks, so neither is
		/// ever null on a constructed instance.
		/// </summary>
		public IAttributeResolver AttributeResolver { get; private set; }
		public EddAttributesSpecifier EddAttributesSpecifier { get; private set; }

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="attributeResolver">Object to use for resolving attributes.</param>
		/// <param name="attributesSpecifier">The attributes to resolve.</param>
		public AttributeResolverContainer(IAttributeResolver attributeResolver, EddAttributesSpecifier attributesSpecifier)
		{
			// Fail at construction rather than later when the resolver is used; the container is
			// not created with a missing part.
			if (attributeResolver == null)
			{
				throw new ArgumentNullException(nameof(attributeResolver));
			}

			if (attributesSpecifier == null)
			{
				throw new ArgumentNullException(nameof(attributesSpecifier));
			}

			AttributeResolver = attributeResolver;
			EddAttributesSpecifier = attributesSpecifier;
		}
	}
}
