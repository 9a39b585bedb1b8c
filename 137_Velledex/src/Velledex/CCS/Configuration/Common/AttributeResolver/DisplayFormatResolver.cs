/*
 * Resolves the DisplayFormat attribute of a variable through the format-resolution logic of
 * FormatAttributesResolver, which is given DisplayFormat as its attribute name. It changes only
 * the fallback format used when none is defined.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
	/// <summary>
	/// A resolver that can resolve the variable display format attribute
	/// </summary>
	public class DisplayFormatResolver : FormatAttributesResolver
	{
		public DisplayFormatResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
			: base(eddService, errorHandlerLocator, logger, AttributeNameEnum.DisplayFormat)
		{
		}

		/// <summary>
		/// Only the attribute name decides; the access identifier is ignored.
		/// </summary>
		public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
		{
			return attributeName == AttributeNameEnum.DisplayFormat;
		}

		protected override string GetUndefinedFormat(VariableTypeEnum variableType, AttributeNameEnum attributeName)
		{
			// Enumerated and BitEnumerated variables with no defined display format get "x"; every
			// other type uses the base class fallback.
			if (variableType == VariableTypeEnum.Enumerated || variableType == VariableTypeEnum.BitEnumerated)
			{
				return "x";
			}
			return base.GetUndefinedFormat(variableType, attributeName);
		}
	}
}
