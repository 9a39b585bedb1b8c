/*
 * Resolves the Description attribute of an EDD item by reading the description feature of a
 * matching record member. For variables, arrays and collections, it takes the variable id and
 * member sub-index from the attribute access key. It then asks the EDD service for the children of
 * the record keyed by that variable and returns the description of the child whose Index feature
 * equals the sub-index. Other item types, and lookups that find nothing, give an empty string with
 * a default status. A disposed service or any other exception gives a null value with an error
 * status, and every non-null call returns a one-element list.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
	/// <summary>
	/// A resolver that can resolve the generic description attribute
	/// </summary>
	public class DescriptionResolver : AttributeResolver
	{
		public DescriptionResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator, ILogger logger)
			: base(eddService, errorHandlerLocator, logger)
		{
		}

		/// <summary>
		/// Only the attribute name decides; the access identifier is ignored.
		/// </summary>
		public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
		{
			return attributeName == AttributeNameEnum.Description;
		}

		public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
		{
			// This is thrown before the try block, so it reaches the caller instead of becoming an
			// error result.
			if (attributesSpecifier == null)
			{
				throw new ArgumentNullException("attributesSpecifier");
			}
			AttributeResult attributeResult = null;
			try
			{
				switch (attributesSpecifier.DdItemReferenceIdentifier.ResolvedItemType)
				{
					case ItemTypeEnum.Variable:
					case ItemTypeEnum.Array:
					case ItemTypeEnum.Collection:
						{
							uint itemId = 0u;
							uint itemSubIndex = 0u;
							// A later element of the same type overwrites an earlier one; with no
							// Member element the sub-index stays 0.
							foreach (ReferenceIdentifierElement keyElement in (attributesSpecifier.DdItemReferenceIdentifier as IDdAttributeAccessIdentifier).AttributeAccessKey.KeyElements)
							{
								if (keyElement.ItemType == ItemTypeEnum.Variable)
								{
									itemId = keyElement.ItemId;
								}
								else if (keyElement.ItemType == ItemTypeEnum.Member)
								{
									itemSubIndex = keyElement.ItemId;
								}
							}
							// Zero means the key held no Variable element, so the service is not
							// queried.
							if (itemId != 0u)
							{
								// The record is addressed by the variable id followed by a Record
								// element with id 0.
								foreach (EddServiceReference child in (List<EddServiceReference>)EddService.GetChildren(new EddChildrenSpecifier(new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Record, new CompoundKey(new List<ReferenceIdentifierElement>
								{
									new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId),
									new ReferenceIdentifierElement(ItemTypeEnum.Record, 0u)
								})), context)))
								{
									// For example, a Member element with ItemId 2 selects the
									// child whose Index feature converts to 2.
									if (Convert.ToUInt32(child.LookUpFeature(FeatureType.Index).Value) == itemSubIndex)
									{
										IFeature feature = child.LookUpFeature(FeatureType.Description);
										// A match without a description does not stop the loop, so
										// a later child with the same index can still supply one.
										if (feature != null && feature.Value != null)
										{
											attributeResult = new AttributeResult(new ConfigurationStatus(), feature.Value.ToString(), AttributeNameEnum.Description);
											break;
										}
									}
								}
							}
							if (attributeResult == null)
							{
								// An empty string with a default status, rather than null, marks a
								// description that was not found.
								attributeResult = new AttributeResult(new ConfigurationStatus(), "", AttributeNameEnum.Description);
							}
							break;
						}
					default:
						attributeResult = new AttributeResult(new ConfigurationStatus(), "", AttributeNameEnum.Description);
						break;
				}
			}
			catch (ObjectDisposedException)
			{
				// A disposed service is reported as ServiceNotAvailable, apart from the
				// GeneralError given for every other exception.
				attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.ServiceNotAvailable), null, AttributeNameEnum.Description);
			}
			catch (Exception)
			{
				attributeResult = new AttributeResult(new ConfigurationStatus(StatusCodes.CommonStatus.GeneralError), null, AttributeNameEnum.Description);
			}
			return new List<AttributeResult>
			{
				attributeResult
			};
		}
	}
}
