/*
 * Reads one named attribute of an EDD item through IEddService, and lists an item's children for a
 * given item type. Both methods turn an ObjectDisposedException from the service into a status or
 * an empty list instead of letting it escape. A private matcher holds the requested name and picks
 * the first result carrying it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

internal static class AttributeReader
{
	/// <summary>
	/// Returns AttributeNotFound when no result has the name, the result's own status when that
	/// failed, otherwise a default ConfigurationStatus; attributeValue stays null on every path but
	/// success.
	/// </summary>
	public static Velledex.CCS.Common.Status.Status TryReadAttribute(DdItemReferenceIdentifier itemReference, IEddService eddService, AttributeNameEnum attributeName, CallHandleContext callHandleContext, out object attributeValue)
	{
		var matcher = new AttributeNameMatcher();
		matcher.AttributeName = attributeName;
		try
		{
			attributeValue = null;
			var specifiers = new List<AttributeSpecifier> { new AttributeSpecifier(matcher.AttributeName) };
			var attributesSpecifier = new EddAttributesSpecifier(itemReference, specifiers, callHandleContext);
			IEnumerable<AttributeResult> results = eddService.GetAttributes(attributesSpecifier);
			var resultList = results as IList<AttributeResult> ?? results.ToList();
			// If several results share the name, only the first is used.
			var result = resultList.FirstOrDefault(matcher.IsMatchingAttribute);
			if (result == null)
			{
				return new ConfigurationStatus(ConfigurationStatusCode.AttributeNotFound);
			}
			if (!result.Status.IsSuccessful)
			{
				return result.Status;
			}
			attributeValue = result.Value;
			return new ConfigurationStatus();
		}
		catch (ObjectDisposedException)
		{
			attributeValue = null;
			return new ConfigurationStatus(CommonStatus.ObjectDisposed);
		}
	}

	public static IEnumerable<EddServiceReference> GetChildReferences(DdItemReferenceIdentifier itemReference, IEddService eddService, ItemTypeEnum itemType, CallHandleContext callHandleContext)
	{
		IEnumerable<EddServiceReference> children = null;
		try
		{
			// itemReference must also be an IDdAttributeAccessIdentifier; otherwise this cast
			// throws InvalidCastException, which is not caught here.
			var keywordReference = (DdItemReferenceIdentifier)new ReferenceIdentifierBuilder().CreateAttributeKeywordReferenceIdentifier((IDdAttributeAccessIdentifier)itemReference, itemType);
			var childrenSpecifier = new EddChildrenSpecifier(keywordReference, callHandleContext);
			children = eddService.GetChildren(childrenSpecifier);
		}
		catch (ObjectDisposedException)
		{
			// A disposed service gives callers an empty sequence rather than null.
			children = new List<EddServiceReference>();
		}
		return children;
	}

	private sealed class AttributeNameMatcher
	{
		public Velledex.CCS.Configuration.Interfaces.Specifiers.AttributeNameEnum AttributeName;
		internal bool IsMatchingAttribute(Velledex.CCS.Configuration.Interfaces.Results.AttributeResult ac6) { return ac6.AttributeName==AttributeName; }
	}
}
