/*
 * Serves reference queries against a device description: each public method turns a specifier into
 * a request to the EDD service and turns the raw EddServiceReference results into Reference
 * objects. A builder for each result is taken from the reference builder locator, keyed by item
 * type. Set queries send whole sequences through BuildReferences. By-name lookups turn a null
 * service result into a NotFound status instead of throwing. GetParameterAncestor walks the key
 * elements of a value identifier, resolving each step against the identifier of the ancestor found
 * before it. GetParameterByMoniker splits a '!'-separated moniker, classifies it with
 * GetMonikerType and passes it to the Make…TranslateMonikerResult helpers, which reuse the public
 * lookups and turn StatusExceptions into failed statuses.
 */
namespace Velledex.CCS.Configuration.Common.ReferenceBuilder
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Velledex.CCS.Common.Data;
	using Velledex.CCS.Common.Data.Command;
	using Velledex.CCS.Common.Data.ReferenceIdentifier;
	using Velledex.CCS.Common.Logging.Interfaces;
	using Velledex.CCS.Common.Status;
	using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
	using Velledex.CCS.Configuration.Constants;
	using Velledex.CCS.Configuration.Interfaces;
	using Velledex.CCS.Configuration.Interfaces.Results;
	using Velledex.CCS.Configuration.Interfaces.Specifiers;
	using Velledex.CCS.Configuration.Interfaces.Items.Reference;
	using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
	using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
	using Velledex.CCS.Fdi.Core;
	using Velledex.CCS.Common.Status.StatusCodes;
	using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
	using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

	/// <summary>
	/// Represents a service class that retrieves references from EDD and constructs the corresponding lists of references.
	/// </summary>
	public class ReferenceListBuilder : IReferenceListBuilder
	{
		/// <summary>
		/// Gets the item type resolver
		/// </summary>
		public IVariableItemTypeResolver ItemTypeResolver
		{
			get
			{
				// Returns the resolver passed to the constructor. GetChildren reads it through
				// this property, while GetListCount's caller path and GetParameterAncestor use the
				// field directly, so all of them see the same instance.
				return _itemTypeResolver;
			}
		}

		/// <summary>
		/// The EddService object.
		/// </summary>
		private readonly IEddService _eddService;

		/// <summary>
		/// The TopLevelMenu builder.
		/// </summary>
		private readonly ITopLevelMenuBuilder _topLevelMenuBuilder;

		/// <summary>
		/// The IVariableItemTypeResolver object.
		/// </summary>
		private readonly IVariableItemTypeResolver _itemTypeResolver;

		/// <summary>
		/// The ReferenceBuilderLocator object.
		/// </summary>
		private readonly IReferenceBuilderLocator _referenceBuilderLocator;

		/// <summary>
		/// The logger.
		/// </summary>
		private readonly ILogger _logger;

		/// <summary>
		/// The WorkspaceDirector object.
		/// </summary>
		private readonly IWorkspaceDirector _workspaceDirector;

		/// <summary>
		/// The BlockHandleResolver object.
		/// </summary>
		private readonly IBlockHandleResolver _blockHandleResolver;

		/// <summary>
		/// The device icon builder.
		/// </summary>
		private readonly IDeviceIconBuilder _deviceIconBuilder;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceListBuilder"/> class.
		/// </summary>
		/// <param name="eddService">The EddService instance.</param>
		/// <param name="topLevelMenuBuilder">The top level menu builder instance.</param>
		/// <param name="itemTypeResolver">The IVariableItemTypeResolver instance.</param>
		/// <param name="workspaceDirector">The IWorkspaceDirector instance.</param>
		/// <param name="referenceBuilderLocator">The ReferenceBuilderLocator instance.</param>
		/// <param name="parameterTypeResolver">The IParameterTypeResolver instance.</param>
		/// <param name="blockHandleResolver">The BlockHandleResolver instance.</param>
		/// <param name="deviceIconBuilder">The DeviceIconBuilder instance.</param>
		/// <param name="logger">The Logger instance.</param>
		public ReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder, IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator, IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger)
		{
			// The null checks run in parameter order before any field is assigned, so when several
			// arguments are null the ArgumentNullException reports the first one checked.
			if (eddService == null)
			{
				throw new ArgumentNullException("eddService");
			}

			if (topLevelMenuBuilder == null)
			{
				throw new ArgumentNullException("topLevelMenuBuilder");
			}

			if (itemTypeResolver == null)
			{
				throw new ArgumentNullException("eddWrapperItemTypeResolver");
			}

			if (workspaceDirector == null)
			{
				throw new ArgumentNullException("workspaceDirector");
			}

			if (referenceBuilderLocator == null)
			{
				throw new ArgumentNullException("referenceBuilderLocator");
			}

			if (parameterTypeResolver == null)
			{
				throw new ArgumentNullException("parameterTypeResolver");
			}

			if (blockHandleResolver == null)
			{
				throw new ArgumentNullException("blockHandleResolver");
			}

			if (deviceIconBuilder == null)
			{
				throw new ArgumentNullException("deviceIconBuilder");
			}

			// The collaborators are stored once and never reassigned. Every later method depends
			// only on these readonly fields and on its own arguments, so the class keeps no
			// per-call state between requests.
			this._eddService = eddService;
			this._topLevelMenuBuilder = topLevelMenuBuilder;
			this._itemTypeResolver = itemTypeResolver;
			this._referenceBuilderLocator = referenceBuilderLocator;
			this._logger = logger;
			this._workspaceDirector = workspaceDirector;
			this._blockHandleResolver = blockHandleResolver;
			this._deviceIconBuilder = deviceIconBuilder;
			// This runs after the fields are assigned because it goes through _logger. It writes a
			// single Information entry under the General and LifetimeManagement categories.
			this._logger.Log(new LogEntry("ReferenceListBuilder created", new List<string> { "General", "LifetimeManagement" }, null, System.Diagnostics.TraceEventType.Information));
		}

		/// <summary>
		/// Gets all the top level menus.
		/// </summary>
		/// <param name="getTopLevelMenuSpecifier">The specifier</param>
		/// <param name="context">The context.</param>
		/// <returns>The result.</returns>
		public GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context)
		{
			// Pure delegation. GetTopLevelMenuByName builds on this method and filters the full
			// menu list it returns.
			return this._topLevelMenuBuilder.GetTopLevelMenus(getTopLevelMenuSpecifier, context);
		}

		/// <summary>
		/// Gets the children of a reference.
		/// </summary>
		/// <param name="getChildrenSpecifier">The GetChildrenSpecifier object.</param>
		/// <param name="context">The CallHandleContext object.</param>
		/// <returns>The GetChildrenResult object.</returns>
		public GetChildrenResult GetChildren(GetChildrenSpecifier getChildrenSpecifier, CallHandleContext context)
		{
			IEnumerable<Reference> references;
			try
			{
				IEnumerable<EddServiceReference> eddServiceReferences;

				// This check sits inside the try, but the only catch is for
				// ObjectDisposedException, so a null specifier still reaches the caller as
				// ArgumentNullException.
				if (getChildrenSpecifier == null)
				{
					throw new ArgumentNullException("getChildrenSpecifier");
				}

				EddChildrenSpecifier eddChildrenSpecifier = new EddChildrenSpecifier(getChildrenSpecifier.DdItemReferenceIdentifier, context);
				// Exactly one of three EDD queries is chosen. Grid-vector identifiers are tested
				// first. List-element identifiers are tested next and need a count before the
				// service can enumerate them. Every other identifier falls through to the generic
				// GetChildren query.
				if (this.ItemTypeResolver.IsGridVectors(getChildrenSpecifier.DdItemReferenceIdentifier))
				{
					eddServiceReferences = this._eddService.GetGridVectors(eddChildrenSpecifier);
				}
				else if (this.ItemTypeResolver.IsListElements(eddChildrenSpecifier.DdItemReferenceIdentifier))
				{
					// GetListCount derives the owning list from this identifier, so the count is
					// known before the elements are requested.
					uint listCount = this.GetListCount(getChildrenSpecifier.DdItemReferenceIdentifier, context);
					eddServiceReferences = this._eddService.GetListElements(getChildrenSpecifier.DdItemReferenceIdentifier, listCount, context);
				}
				else
				{
					eddServiceReferences = this._eddService.GetChildren(eddChildrenSpecifier);
				}

				// The builder is picked from the parent identifier's ResolvedItemType, not from
				// each child. Every child is therefore built by the same builder with the same
				// parent identifier. BuildReferences materialises the list here, so any builder
				// failure happens inside this try.
				references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(getChildrenSpecifier.DdItemReferenceIdentifier.ResolvedItemType), eddServiceReferences, getChildrenSpecifier.DdItemReferenceIdentifier);
			}
			catch (ObjectDisposedException)
			{
				// If the EDD side has been disposed at any point above, the result is an empty
				// list. It carries the same default success status as a real item with no
				// children.
				references = new List<Reference>();
			}

			return new GetChildrenResult(new ConfigurationStatus(), references);
		}

		private uint GetListCount(Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier listElementsRid, CallHandleContext context)
		{
			uint listCount;
			ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
			// The cast requires an AttributeKeywordReferenceIdentifier; any other identifier type
			// throws InvalidCastException. The key elements are copied so the list can be trimmed
			// without touching the identifier.
			List<ReferenceIdentifierElement> referenceIdentifierElements = ((AttributeKeywordReferenceIdentifier)listElementsRid).AttributeAccessKey.KeyElements.ToList();
			// Drops the last key element. For a key [A, B, C] the list becomes [A, B], and the
			// next line uses B. The key therefore needs at least two elements: with one, the
			// trimmed list is empty and indexing Count - 1 throws ArgumentOutOfRangeException.
			referenceIdentifierElements = referenceIdentifierElements.GetRange(0, referenceIdentifierElements.Count - 1);
			// The list item's identifier is formed from the original identifier plus the type and
			// id of the element just before the last one. This is the item whose count attribute
			// is read next.
			var listItemRid = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier(listElementsRid, referenceIdentifierElements[referenceIdentifierElements.Count - 1].ItemType, referenceIdentifierElements[referenceIdentifierElements.Count - 1].ItemId);

			listCount = this._eddService.GetListCountAttribute((DdItemReferenceIdentifier)listItemRid, context);

			// A zero from the count attribute is replaced by the count the workspace director
			// reports for the same list identifier. Any non-zero attribute value is returned
			// unchanged, without asking the workspace.
			if (listCount == 0)
			{
				listCount = this._workspaceDirector.GetActualListCount((DdItemReferenceIdentifier)listItemRid, context);
			}

			return listCount;
		}

		/// <summary>
		/// Gets an reference array with the given name in a reference array set
		/// </summary>
		/// <param name="referenceArrayByNameSpecifier">The GetReferenceArrayByNameSpecifier object</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetReferenceArrayByNameResult object</returns>
		public GetReferenceArrayByNameResult GetReferenceArrayByName(GetReferenceArrayByNameSpecifier referenceArrayByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (referenceArrayByNameSpecifier == null)
			{
				throw new ArgumentNullException("referenceArrayByNameSpecifier");
			}

			EddReferenceArrayByNameSpecifier eddReferenceArrayByNameSpecifier = new EddReferenceArrayByNameSpecifier(referenceArrayByNameSpecifier.ParentReferenceIdentifier, referenceArrayByNameSpecifier.ReferenceArrayName, context);
			// The service returns null when no reference array with this name exists under the
			// parent. That case is handled below, not by an exception.
			eddServiceReference = this._eddService.GetReferenceArrayByName(eddReferenceArrayByNameSpecifier);

			// A missing array gives NotFound with a null reference. A found one is built by the
			// ReferenceArray builder with the caller's parent identifier, and the status is the
			// default success.
			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.ReferenceArray).Build(eddServiceReference, referenceArrayByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetReferenceArrayByNameResult(status, reference);
		}

		/// <summary>
		/// Gets a unit relation with the given name in a context
		/// </summary>
		/// <param name="unitRelationByNameSpecifier">The GetItemByNameSpecifier object</param>
		/// <param name="context">The context</param>
		/// <returns>The unit relation reference</returns>
		public GetItemByNameResult GetUnitRelationByName(GetItemByNameSpecifier unitRelationByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (unitRelationByNameSpecifier == null)
			{
				throw new ArgumentNullException("unitRelationByNameSpecifier");
			}

			EddUnitRelationByNameSpecifier eddUnitRelationByNameSpecifier = new EddUnitRelationByNameSpecifier(unitRelationByNameSpecifier.ParentReferenceIdentifier, unitRelationByNameSpecifier.ItemName, context);
			// Same lookup pattern as GetReferenceArrayByName: a null from the service becomes
			// NotFound, anything else is built by the UnitRelation builder.
			eddServiceReference = this._eddService.GetUnitRelationByName(eddUnitRelationByNameSpecifier);

			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.UnitRelation).Build(eddServiceReference, unitRelationByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetItemByNameResult(status, reference);
		}

		/// <summary>
		/// Gets a refresh relation with the given name in a context
		/// </summary>
		/// <param name="refreshRelationByNameSpecifier">The GetItemByNameSpecifier object</param>
		/// <param name="context">The context</param>
		/// <returns>The refresh relation reference</returns>
		public GetItemByNameResult GetRefreshRelationByName(GetItemByNameSpecifier refreshRelationByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (refreshRelationByNameSpecifier == null)
			{
				throw new ArgumentNullException("refreshRelationByNameSpecifier");
			}

			EddRefreshRelationByNameSpecifier eddRefreshRelationByNameSpecifier = new EddRefreshRelationByNameSpecifier(refreshRelationByNameSpecifier.ParentReferenceIdentifier, refreshRelationByNameSpecifier.ItemName, context);
			// Same pattern again, with the RefreshRelation builder for a found item and NotFound
			// for a null service result.
			eddServiceReference = this._eddService.GetRefreshRelationByName(eddRefreshRelationByNameSpecifier);

			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.RefreshRelation).Build(eddServiceReference, refreshRelationByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetItemByNameResult(status, reference);
		}

		/// <summary>
		/// Gets the device icon.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <returns>The GetDeviceIconResult object.</returns>
		public GetDeviceIconResult GetDeviceIcon(CallHandleContext context)
		{
			GetDeviceIconResult result;
			// The icon comes from the device icon builder rather than the EDD service. A null
			// result means the device has no icon and becomes NotFound.
			EddServiceReference deviceIcon = this._deviceIconBuilder.GetDeviceIcon(context);
			if (deviceIcon != null)
			{
				// The icon is built with a fresh ConfigurationReferenceIdentifier as its parent,
				// because no parent identifier is supplied for this query.
				var deviceIconReference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.DeviceIcon).Build(deviceIcon, new ConfigurationReferenceIdentifier());
				result = new GetDeviceIconResult(new ConfigurationStatus(), deviceIconReference);
			}
			else
			{
				result = new GetDeviceIconResult(new ConfigurationStatus(CommonStatus.NotFound), null);
			}

			return result;
		}

		/// <summary>
		/// Gets the parameter set.
		/// </summary>
		/// <param name="parameterSetSpecifier">The GetParameterSetSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetParameterSetResult object.</returns>
		public GetParameterSetResult GetParameterSet(GetParameterSetSpecifier parameterSetSpecifier, CallHandleContext context)
		{
			// Only the parent identifier is passed to the service. Every returned item is built
			// with the Parameter builder, whatever its own item type.
			var eddReferences = this._eddService.GetParameterSet(parameterSetSpecifier.ParentReferenceIdentifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter), eddReferences, parameterSetSpecifier.ParentReferenceIdentifier);

			return new GetParameterSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets the reference array set.
		/// </summary>
		/// <param name="referenceArraySetSpecifier">The GetReferenceArraySetSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetReferenceArraySetResult object.</returns>
		public GetReferenceArraySetResult GetReferenceArraySet(GetReferenceArraySetSpecifier referenceArraySetSpecifier, CallHandleContext context)
		{
			// Unlike GetParameterSet, the whole specifier is handed to the service, while the
			// parent identifier is used only to build the references.
			var eddReferences = this._eddService.GetReferenceArraySet(referenceArraySetSpecifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.ReferenceArray), eddReferences, referenceArraySetSpecifier.ParentReferenceIdentifier);

			return new GetReferenceArraySetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets all the unit relations of the given context
		/// </summary>
		/// <param name="specifier">The GetUnitRelationSetSpecifier object.</param>
		/// <param name="context">The context</param>
		/// <returns>The reference.</returns>
		public GetUnitRelationSetResult GetUnitRelationSet(GetUnitRelationSetSpecifier specifier, CallHandleContext context)
		{
			// The service receives the full specifier. Each result is built by the UnitRelation
			// builder under the specifier's parent identifier.
			var eddReferences = this._eddService.GetUnitRelationSet(specifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.UnitRelation), eddReferences, specifier.ParentReferenceIdentifier);

			return new GetUnitRelationSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets all the refresh relations of the given context
		/// </summary>
		/// <param name="specifier">The GetRefreshRelationSetSpecifier object.</param>
		/// <param name="context">The context</param>
		/// <returns>The reference</returns>
		public GetRefreshRelationSetResult GetRefreshRelationSet(GetRefreshRelationSetSpecifier specifier, CallHandleContext context)
		{
			// Mirrors GetUnitRelationSet, with the RefreshRelation builder.
			var eddReferences = this._eddService.GetRefreshRelationSet(specifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.RefreshRelation), eddReferences, specifier.ParentReferenceIdentifier);

			return new GetRefreshRelationSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Builds a list Reference objects given a list of EddServiceReferences.
		/// </summary>
		/// <param name="referenceBuilder">The IReferenceBuilder object.</param>
		/// <param name="eddServiceReferences">The EddServiceReference objects.</param>
		/// <param name="parentReferenceIdentifier">The parent ReferenceIdentifier object.</param>
		/// <returns>The Reference object.</returns>
		private static IEnumerable<Reference> BuildReferences(IReferenceBuilder referenceBuilder, IEnumerable<EddServiceReference> eddServiceReferences, ReferenceIdentifier parentReferenceIdentifier)
		{
			// ToList forces every Build call to run now and enumerates the service sequence only
			// once. Builder exceptions, including ObjectDisposedException in GetChildren, are
			// therefore raised inside the caller's try rather than later during enumeration. Order
			// is preserved, and an empty input gives an empty list.
			return eddServiceReferences.Select(eddServiceReference => referenceBuilder.Build(eddServiceReference, parentReferenceIdentifier)).ToList();
		}

		/// <summary>
		/// Gets the child using the specified attribute keyword.
		/// </summary>
		/// <param name="childSpecifier">The child specifier.</param>
		/// <param name="context">The context.</param>
		/// <returns>The Child Result.</returns>
		public GetChildResult GetChildByAttributeKeyword(GetChildByAttributeKeywordSpecifier childSpecifier, CallHandleContext context)
		{
			GetChildResult getChildResult;
			try
			{
				EddChildByAttributeKeywordSpecifier eddChildByAttributeKeywordSpecifier = new EddChildByAttributeKeywordSpecifier(childSpecifier.DdItemReferenceIdentifier, childSpecifier.AttributeKeyword, context);
				// The returned child is built under the specifier's identifier, so the identifier
				// of the attribute child extends the parent's.
				EddServiceReference eddServiceReference = this._eddService.GetChildByAttributeKeyword(eddChildByAttributeKeywordSpecifier);
				ItemTypeEnum actualItemType = childSpecifier.DdItemReferenceIdentifier.ResolvedItemType;
				// A BitEnumeration parent has no builder of its own here. It is built with the
				// Variable builder, and every other type uses the builder for its resolved type.
				if (actualItemType == ItemTypeEnum.BitEnumeration)
				{
					actualItemType = ItemTypeEnum.Variable;
				}

				Reference childReference = this._referenceBuilderLocator.GetReferenceBuilder(actualItemType).Build(eddServiceReference, childSpecifier.DdItemReferenceIdentifier);
				getChildResult = new GetChildResult(new ConfigurationStatus(), childReference);
			}
			catch (ObjectDisposedException)
			{
				// A disposed EDD side is reported as an ObjectDisposed status with a null child.
				// Callers such as the moniker helpers check IsSuccessful before using Child.
				getChildResult = new GetChildResult(new ConfigurationStatus(CommonStatus.ObjectDisposed), null);
			}

			return getChildResult;
		}

		/// <summary>
		/// Gets the child using the specified name.
		/// </summary>
		/// <param name="childSpecifier">The child specifier.</param>
		/// <param name="context">The context.</param>
		/// <returns>The Child Result.</returns>
		public GetChildResult GetChildByName(GetChildByNameSpecifier childSpecifier, CallHandleContext context)
		{
			GetChildResult getChildResult;
			try
			{
				EddChildByNameSpecifier eddChildByNameSpecifier = new EddChildByNameSpecifier(childSpecifier.DdItemReferenceIdentifier, childSpecifier.Name, context);
				// The builder follows the parent's resolved type, not the child's, as in
				// GetChildren.
				EddServiceReference eddServiceReference = this._eddService.GetChildByName(eddChildByNameSpecifier);
				Reference childReference = this._referenceBuilderLocator.GetReferenceBuilder(childSpecifier.DdItemReferenceIdentifier.ResolvedItemType).Build(eddServiceReference, childSpecifier.DdItemReferenceIdentifier);
				getChildResult = new GetChildResult(new ConfigurationStatus(), childReference);
			}
			catch (ObjectDisposedException)
			{
				getChildResult = new GetChildResult(new ConfigurationStatus(CommonStatus.ObjectDisposed), null);
			}

			return getChildResult;
		}

		/// <summary>
		/// Gets the child using the specified index.
		/// </summary>
		/// <param name="getChildByIndexSpecifier">The child specifier.</param>
		/// <param name="context">The context.</param>
		/// <returns>The Child Result.</returns>
		public GetChildResult GetChildByIndex(GetChildByIndexSpecifier getChildByIndexSpecifier, CallHandleContext context)
		{
			GetChildResult getChildResult;
			// This null check sits outside the try, so ArgumentNullException is never turned into
			// a status.
			if (getChildByIndexSpecifier == null)
			{
				throw new ArgumentNullException("getChildByIndexSpecifier");
			}

			try
			{
				EddChildByIndexSpecifier eddChildByIndexSpecifier = new EddChildByIndexSpecifier(getChildByIndexSpecifier.DdItemReferenceIdentifier, getChildByIndexSpecifier.Index, context);
				EddServiceReference eddServiceReference = this._eddService.GetChildByIndex(eddChildByIndexSpecifier);
				// Reads the identifier back from the EDD specifier and uses it both to choose the
				// builder and as the parent of the built child.
				Reference childReference = this._referenceBuilderLocator.GetReferenceBuilder(eddChildByIndexSpecifier.DdItemReferenceIdentifier.ResolvedItemType).Build(eddServiceReference, eddChildByIndexSpecifier.DdItemReferenceIdentifier);
				getChildResult = new GetChildResult(new ConfigurationStatus(), childReference);
			}
			catch (ObjectDisposedException)
			{
				getChildResult = new GetChildResult(new ConfigurationStatus(CommonStatus.ObjectDisposed), null);
			}

			return getChildResult;
		}

		/// <summary>
		/// Gets the critical parameters of a device
		/// </summary>
		/// <param name="criticalParameterSpecifier">The GetCriticalParametersSpecifier object</param>
		/// <param name="context">The context</param>
		/// <returns>The GetCriticalParametersResult object</returns>
		public GetCriticalParametersResult GetCriticalParameters(GetCriticalParametersSpecifier criticalParameterSpecifier, CallHandleContext context)
		{
			if (criticalParameterSpecifier == null)
			{
				throw new ArgumentNullException("criticalParameterSpecifier");
			}

			// Every result is built with the CriticalParameters builder under the specifier's
			// parent identifier.
			var eddReferences = this._eddService.GetCriticalParameters(criticalParameterSpecifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.CriticalParameters), eddReferences, criticalParameterSpecifier.ParentReferenceIdentifier);

			return new GetCriticalParametersResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets all ancestors from a moniker.
		/// </summary>
		/// <param name="parameterAncestorSpecifier">The GetParameterAncestorSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetParameterAncestorResult.</returns>
		public GetParameterAncestorResult GetParameterAncestor(GetParameterAncestorSpecifier parameterAncestorSpecifier, CallHandleContext context)
		{
			if (parameterAncestorSpecifier == null)
			{
				throw new ArgumentNullException("parameterAncestorSpecifier");
			}

			// Only IdedValueItemReferenceIdentifier carries the ValueAccessKey walked below. Any
			// other identifier type, and null, ends here with an explicit NullReferenceException.
			IdedValueItemReferenceIdentifier valueItemReferenceIdentifier = parameterAncestorSpecifier.DdItemReferenceIdentifier as IdedValueItemReferenceIdentifier;
			if (valueItemReferenceIdentifier == null)
			{
				throw new NullReferenceException("The value 'null' was found where an instance of IdedValueItemReferenceIdentifier was required.");
			}

			// Set after a ParameterReferenceByName or Row step. The element right after such a
			// step is consumed as that step's index and skipped without a lookup.
			bool arrayItemWrapped = false;
			List<Reference> ancestorReferences = new List<Reference>();
			IEnumerable<ReferenceIdentifierElement> referenceIdentifierElements = valueItemReferenceIdentifier.ValueAccessKey.KeyElements;
			// The walk starts at the caller's parent identifier. After each step it moves to the
			// identifier of the newest ancestor, so every lookup is relative to the ancestor found
			// just before it.
			ReferenceIdentifier referenceIdentifier = parameterAncestorSpecifier.ParentReferenceIdentifier;

			// An existing IList is reused as is. Any other sequence is copied once, so it is
			// enumerated a single time.
			if (!(referenceIdentifierElements is IList<ReferenceIdentifierElement> elements))
			{
				elements = referenceIdentifierElements.ToList();
			}

			// childIndex counts every element processed, including skipped ones and those that add
			// no ancestor. Zero means the current element is the first in the key.
			int childIndex = 0;
			// Holds a BlockA element's item id until the next BlockB element, which needs both ids
			// to resolve the block's name.
			uint blockItemId = 0;

			using (var referenceIdentifierElementEnumerator = elements.GetEnumerator())
			{
				while (referenceIdentifierElementEnumerator.MoveNext())
				{
					var currentElement = referenceIdentifierElementEnumerator.Current;

					// The skipped element still advances childIndex. The continue bypasses the
					// identifier update below, which would not change anything, since no ancestor
					// was added.
					if (arrayItemWrapped)
					{
						arrayItemWrapped = false;
						childIndex++;
						continue;
					}

					switch (currentElement.ItemType)
					{
						// These element types are looked up directly by item id under the current
						// identifier. All of them are built with the Parameter builder and added
						// as the next ancestor.
						case ItemTypeEnum.Variable:
						case ItemTypeEnum.Record:
						case ItemTypeEnum.ArrayReference:
						case ItemTypeEnum.List:
							{
								EddServiceReference tempEddServiceReference = this._eddService.GetParameterById(referenceIdentifier, currentElement.ItemId, context);
								Reference tempReference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(tempEddServiceReference, referenceIdentifier);

								ancestorReferences.Add(tempReference);
								break;
							}

						// Attribute elements can never start a key. From the second element on,
						// the current identifier must be a DdItemReferenceIdentifier, whose
						// attribute child is found through the keyword the resolver maps from the
						// element's type.
						case ItemTypeEnum.ParameterListAttribute:
						case ItemTypeEnum.OperationalAttribute:
							{
								if (childIndex == 0)
								{
									throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.MonikerInvalid), string.Format("This {0} item is in a wrong place.", currentElement.ItemType));
								}

								DdItemReferenceIdentifier attributeParentReferenceIdentifier = referenceIdentifier as DdItemReferenceIdentifier;
								if (attributeParentReferenceIdentifier == null)
								{
									throw new NullReferenceException("The value 'null' was found where an instance of DdItemReferenceIdentifier was required.");
								}

								EddChildByAttributeKeywordSpecifier eddChildByAttributeKeywordSpecifier = new EddChildByAttributeKeywordSpecifier(attributeParentReferenceIdentifier, this._itemTypeResolver.GetAttributeKeywordByItemType(currentElement.ItemType), context);

								EddServiceReference getChildByAttributeKeywordResult = this._eddService.GetChildByAttributeKeyword(eddChildByAttributeKeywordSpecifier);
								// The builder follows the parent's resolved type, matching
								// GetChildByAttributeKeyword, which would use the Variable builder
								// for a BitEnumeration parent.
								Reference attrReferenceIdentifier = this._referenceBuilderLocator.GetReferenceBuilder(attributeParentReferenceIdentifier.ResolvedItemType).Build(getChildByAttributeKeywordResult, referenceIdentifier);
								ancestorReferences.Add(attrReferenceIdentifier);
								break;
							}

						// A member referenced by name id is resolved under the current identifier.
						// The next key element is then skipped, because the flag is set.
						case ItemTypeEnum.ParameterReferenceByName:
							{
								if (childIndex == 0)
								{
									throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.MonikerInvalid), string.Format("This {0} item is in a wrong place.", currentElement.ItemType));
								}

								DdItemReferenceIdentifier refdParamDdItemReferenceIdentifier = referenceIdentifier as DdItemReferenceIdentifier;
								if (refdParamDdItemReferenceIdentifier == null)
								{
									throw new NullReferenceException("The value 'null' was found where an instance of DdItemReferenceIdentifier was required.");
								}

								EddServiceReference refdParamReference = this._eddService.GetChildByMemberNameId(currentElement.ItemId, refdParamDdItemReferenceIdentifier, context);
								Reference builtRefdParamReference = this._referenceBuilderLocator.GetReferenceBuilder(refdParamDdItemReferenceIdentifier.ResolvedItemType).Build(refdParamReference, referenceIdentifier);
								ancestorReferences.Add(builtRefdParamReference);

								arrayItemWrapped = true;
								break;
							}

						// The element's item id is taken as a child index of the current list
						// element or grid vector. For a key [List 10, Row 3, X], the list
						// parameter is added, then child 3, and X is skipped, giving two
						// ancestors.
						case ItemTypeEnum.Row:
							{
								if (childIndex == 0)
								{
									throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.MonikerInvalid), string.Format("This {0} item is in a wrong place.", currentElement.ItemType));
								}

								DdItemReferenceIdentifier listElemGridVecReferenceIdentifier = referenceIdentifier as DdItemReferenceIdentifier;
								if (listElemGridVecReferenceIdentifier == null)
								{
									throw new NullReferenceException("The value 'null' was found where an instance of DdItemReferenceIdentifier was required.");
								}

								EddChildByIndexSpecifier eddChildByIndexSpecifier = new EddChildByIndexSpecifier(listElemGridVecReferenceIdentifier, Convert.ToUInt32(currentElement.ItemId), context);

								EddServiceReference getChildByIndexFormListElemGridVecAttrResult = this._eddService.GetChildByIndex(eddChildByIndexSpecifier);
								Reference listElemGridVecAttrReferenceId = this._referenceBuilderLocator.GetReferenceBuilder(listElemGridVecReferenceIdentifier.ResolvedItemType).Build(getChildByIndexFormListElemGridVecAttrResult, referenceIdentifier);
								ancestorReferences.Add(listElemGridVecAttrReferenceId);

								arrayItemWrapped = true;
								break;
							}

						// Bit elements add no ancestor and leave the current identifier unchanged.
						// They still count toward childIndex.
						case ItemTypeEnum.BitEnumeration:
							break;

						case ItemTypeEnum.BlockA:
							blockItemId = currentElement.ItemId;
							break;

						// The pending BlockA id and this element's id give the block name, and the
						// pending id is reset. For [BlockA 5, BlockB 2, Variable 100], the block
						// is found and becomes the parent of parameter 100, giving [block,
						// parameter].
						case ItemTypeEnum.BlockB:
							{
								string blockName = this._blockHandleResolver.GetBlockName(blockItemId, currentElement.ItemId);
								blockItemId = 0;
								EddServiceReference blockReference = this._eddService.GetBlockByName(blockName, context);
								Reference blockRef = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Block).Build(blockReference, referenceIdentifier);
								ancestorReferences.Add(blockRef);
								break;
							}

						// Any other element type aborts the whole walk with a MonikerInvalid
						// StatusException. Ancestors gathered so far are discarded.
						default:
							throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.MonikerInvalid), string.Format("The passed in item type {0} is invalid.", parameterAncestorSpecifier.DdItemReferenceIdentifier.ResolvedItemType));
					}

					childIndex++;

					// Only the last ancestor matters for the next step. When the current element
					// added nothing, Last() is still the earlier ancestor, so the identifier stays
					// put.
					if (ancestorReferences.Any())
					{
						referenceIdentifier = ancestorReferences.Last().Identifier;
					}
				}
			}

			// On success the ancestors are in key order, outermost first. Skipped, bit and BlockA
			// elements contribute no entries.
			return new GetParameterAncestorResult(new ConfigurationStatus(), ancestorReferences);
		}

		/// <summary>
		/// Finds the typed fdiParameter by the name.
		/// </summary>
		/// <param name="parameterByNameSpecifier">The GetParameterByNameSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetParameterByNameResult object.</returns>
		public GetParameterByNameResult GetParameterByName(GetParameterByNameSpecifier parameterByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (parameterByNameSpecifier == null)
			{
				throw new ArgumentNullException("parameterByNameSpecifier");
			}

			EddParameterByNameSpecifier eddParameterByNameSpecifier = new EddParameterByNameSpecifier(parameterByNameSpecifier.ParentReferenceIdentifier, parameterByNameSpecifier.ParameterName, context);
			// A null from the service means no parameter with this name exists under the parent.
			// The moniker helpers depend on that case coming back as a status, not an exception.
			eddServiceReference = this._eddService.GetParameterByName(eddParameterByNameSpecifier);

			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				// Every found parameter is built with the Parameter builder under the caller's
				// parent identifier.
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(eddServiceReference, parameterByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetParameterByNameResult(status, reference);
		}

		/// <summary>
		/// Gets the write as one set.
		/// </summary>
		/// <param name="writeAsOneSetSpecifier">The GetWriteAsOneSetSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetWriteAsOneSetResult object.</returns>
		public GetWriteAsOneSetResult GetWriteAsOneSet(GetWriteAsOneSetSpecifier writeAsOneSetSpecifier, CallHandleContext context)
		{
			// Only the parent identifier goes to the service. Each result is built with the
			// WriteAsOne builder.
			var eddReferences = this._eddService.GetWriteAsOneSet(writeAsOneSetSpecifier.ParentReferenceIdentifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.WriteAsOne), eddReferences, writeAsOneSetSpecifier.ParentReferenceIdentifier);

			return new GetWriteAsOneSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets all the dd templates of the given context
		/// </summary>
		/// <param name="actionSetSpecifier">The GetDdTemplateSetSpecifier object.</param>
		/// <param name="context">The context</param>
		/// <returns>The reference</returns>
		public GetDdTemplateSetResult GetDdTemplateSet(GetDdTemplateSetSpecifier actionSetSpecifier, CallHandleContext context)
		{
			// Templates come from the service's GetTemplateSet and are all built with the
			// DdTemplate builder.
			var eddReferences = this._eddService.GetTemplateSet(actionSetSpecifier.ParentReferenceIdentifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.DdTemplate), eddReferences, actionSetSpecifier.ParentReferenceIdentifier);

			return new GetDdTemplateSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets a dd template with the given name in a context
		/// </summary>
		/// <param name="templateByNameSpecifier">The GetDdTemplateByNameSpecifier object.</param>
		/// <param name="context">The context</param>
		/// <returns>The Dd Template</returns>
		public GetDdTemplateByNameResult GetDdTemplateByName(GetDdTemplateByNameSpecifier templateByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (templateByNameSpecifier == null)
			{
				throw new ArgumentNullException("templateByNameSpecifier");
			}

			// The service is queried by symbol name alone. The parent identifier is used only to
			// build a found template.
			EddTemplateByNameSpecifier eddTemplateByNameSpecifier = new EddTemplateByNameSpecifier(templateByNameSpecifier.TemplateSymbolName, context);
			eddServiceReference = this._eddService.GetDdTemplateByName(eddTemplateByNameSpecifier);

			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.DdTemplate).Build(eddServiceReference, templateByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetDdTemplateByNameResult(status, reference);
		}

		/// <summary>
		/// Gets the Parameter
		/// </summary>
		/// <param name="translateMonikerSpecifier">The TranslateMonikerSpecifier object.</param>
		/// <param name="context">The context</param>
		/// <returns>The Parameter</returns>
		public TranslateMonikerResult GetParameterByMoniker(TranslateMonikerSpecifier translateMonikerSpecifier, CallHandleContext context)
		{
			TranslateMonikerResult translatedMonikerResult;
			if (translateMonikerSpecifier == null)
			{
				throw new ArgumentNullException("translateMonikerSpecifier");
			}

			// The moniker is split on '!' into a mutable list that later steps shorten and edit in
			// place. For example, "P!3" becomes ["P", "3"].
			var monikerComponents = translateMonikerSpecifier.Moniker.Split('!').ToList();
			ReferenceIdentifier parentRefId;
			bool convertToUpperCase;

			// An exact, case-sensitive match with BlkIdString means component 1 is a block index
			// and component 2 a parameter name. The block becomes the parent. A non-numeric index
			// throws FormatException from Convert, and a failed block lookup throws
			// StatusException; neither is caught in this method.
			if (monikerComponents[0].Equals(ConfigConstants.BlkIdString))
			{
				convertToUpperCase = true;
				parentRefId = this.BuildEddParameterByNameSpecifier(Convert.ToUInt32(monikerComponents[1]), monikerComponents[2], context).ParentReferenceIdentifier;
				// Removes the marker and the block index so that the parameter name is first. For
				// example, [BlkIdString, "2", "P", "5"] becomes ["P", "5"], and the rest of the
				// method handles both forms alike.
				monikerComponents.RemoveRange(0, 2);
			}
			else
			{
				// Without a block prefix, names are uppercased only when the caller's parent is an
				// IdedNonValueItemReferenceIdentifier.
				convertToUpperCase = translateMonikerSpecifier.ParentReferenceIdentifier is IdedNonValueItemReferenceIdentifier;
				parentRefId = translateMonikerSpecifier.ParentReferenceIdentifier;
			}

			// Only the first component, the parameter name, is uppercased, using the current
			// culture. Member names and indices keep their case.
			if (convertToUpperCase && monikerComponents[0].Any(char.IsLower))
			{
				monikerComponents[0] = monikerComponents[0].ToUpper();
			}

			MonikerTypeEnum validTypeMoniker = this.GetMonikerType(monikerComponents);

			switch (validTypeMoniker)
			{
				case MonikerTypeEnum.SimplyVariable:
					translatedMonikerResult = this.MakeSimplyVariableTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents[0], context);
					break;

				case MonikerTypeEnum.BitVariable:
					translatedMonikerResult = this.MakeBitVariableTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents[0], Convert.ToUInt32(monikerComponents[1]), context);
					break;

				case MonikerTypeEnum.ElementOfValueArray:
					// Component 2 is a one-based element index and is made zero-based here. For
					// components [name, x, "3"], element 2 is requested. A component of "0" wraps
					// to uint.MaxValue under unchecked arithmetic.
					translatedMonikerResult = this.MakeElementOfValueArrayTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents[0], Convert.ToUInt32(monikerComponents[2]) - 1, context);
					break;

				case MonikerTypeEnum.MemberOfRecord:
					translatedMonikerResult = this.MakeMemberOfRecordTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents, context);
					break;

				case MonikerTypeEnum.ItemArray:
					translatedMonikerResult = this.MakeItemArrayTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents, context);
					break;

				case MonikerTypeEnum.MemberOfMungedRecord:
					translatedMonikerResult = this.MakeMemberOfMungedRecordTranslateMonikerResult(parentRefId, translateMonikerSpecifier.WorkspaceHandle, monikerComponents[0], monikerComponents[2], context);
					break;

				case MonikerTypeEnum.None:
					// An unrecognised moniker shape is reported through a failing status built
					// from the message, with a null reference, rather than by throwing.
					translatedMonikerResult = new TranslateMonikerResult(new ConfigurationStatus(string.Format("Invalid Moniker: {0}", translateMonikerSpecifier.Moniker)), null);
					break;

				default:
					throw new ArgumentOutOfRangeException(string.Format("Invalid Moniker: {0}", translateMonikerSpecifier.Moniker));
			}

			return translatedMonikerResult;
		}

		private MonikerTypeEnum GetMonikerType(IEnumerable<string> monikerComponents)
		{
			IList<string> monikerParts;
			int componentCount;

			// We know these collections are IList since we are converting all non-IList incoming pieces to list, so we just need to check for it
			if (!(monikerComponents is IList<string> monikerComponentsLists))
			{
				// A moniker always has at least one component, because Split returns at least one
				// string. Every index used below is therefore valid after the count checks that
				// come first.
				monikerParts = monikerComponents.ToList();
			}
			else
			{
				monikerParts = monikerComponentsLists;
			}

			componentCount = monikerParts.Count;

			// A single component is a plain parameter name.
			if (componentCount == 1)
			{
				return MonikerTypeEnum.SimplyVariable;
			}

			// Two components with an all-digit second one mean a bit of a variable. All returns
			// true on an empty string, so "P!" is also classified as BitVariable and then fails in
			// Convert.ToUInt32.
			if (componentCount == 2 && monikerParts[1].All(char.IsDigit))
			{
				return MonikerTypeEnum.BitVariable;
			}

			// Checked before the element and member scans, so an item-array moniker is never
			// classified by the components that follow its prefix.
			if (string.Equals(monikerParts[0], ConfigConstants.ItemArrayString, StringComparison.OrdinalIgnoreCase))
			{
				return MonikerTypeEnum.ItemArray;
			}

			// Contains is a case-sensitive ordinal test on the first component, while the member
			// keyword is compared ignoring case. It must be exactly the second component.
			if (monikerParts[0].Contains(ConfigConstants.DIGVAL_RECORD) && string.Equals(monikerParts[1], ConfigConstants.MemberString, StringComparison.OrdinalIgnoreCase))
			{
				return MonikerTypeEnum.MemberOfMungedRecord;
			}

			// The element scan covers every component and runs before the member scan. A moniker
			// containing both keywords is classified as ElementOfValueArray.
			foreach (string component in monikerParts)
			{
				if (string.Equals(component, ConfigConstants.ElementString, StringComparison.OrdinalIgnoreCase))
				{
					return MonikerTypeEnum.ElementOfValueArray;
				}
			}

			foreach (string component in monikerParts)
			{
				if (string.Equals(component, ConfigConstants.MemberString, StringComparison.OrdinalIgnoreCase))
				{
					return MonikerTypeEnum.MemberOfRecord;
				}
			}

			return MonikerTypeEnum.None;
		}

		/// <summary>
		/// Builds the EddParameterByNameSpecifier.
		/// </summary>
		/// <param name="blockIndex">The block index.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="context">The context.</param>
		/// <returns>The Eddparameterbynamespecifier.</returns>
		/// <exception cref="StatusException">Thrown when the block information cannot be retrieved.</exception>
		private EddParameterByNameSpecifier BuildEddParameterByNameSpecifier(uint blockIndex, string parameterName, CallHandleContext context)
		{
			EddParameterByNameSpecifier eddParameterByNameSpecifier;
			// These initial values stay in the error message for any step not reached, showing how
			// far block resolution got before it failed.
			int blockInstance = -1;
			uint blockItemId = uint.MaxValue;
			string blockName = "";

			try
			{
				// Resolution runs as a chain: the index gives an instance, the instance gives the
				// block's item id, and the item id and index give the name. The name is then
				// looked up through GetBlockByName under a fresh ConfigurationReferenceIdentifier.
				blockInstance = this._blockHandleResolver.GetBlockInstanceByIndex(blockIndex);
				blockItemId = this._blockHandleResolver.GetBlockItemIdByInstance(blockInstance);
				blockName = this._blockHandleResolver.GetBlockName(blockItemId, blockIndex);
				eddParameterByNameSpecifier = new EddParameterByNameSpecifier(this.GetBlockByName(new GetBlockByNameSpecifier(new ConfigurationReferenceIdentifier(), blockName, context.Context), context).Block.Identifier, parameterName, context);
			}
			catch (Exception ex)
			{
				string message = string.Format("Failed while getting block infomation for blockInstance '{0}', blockItemId '{1}',  and blockName '{2}'", blockInstance, blockItemId, blockName);
				LogEntry logEntry = new LogEntry(message, new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				this._logger.Log(logEntry);
				throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.BlockInstanceIndex), message);
			}

			return eddParameterByNameSpecifier;
		}

		/// <summary>
		/// Simple Variables Ancestry
		/// </summary>
		/// <param name="parentReferenceIdentifier">The ReferenceIdentifier object.</param>
		/// <param name="workspaceHandle">The WorkspaceHandle object.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="context">The context.</param>
		/// <returns>The TranslateMonikerResult object.</returns>
		private TranslateMonikerResult MakeSimplyVariableTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string parameterName, CallHandleContext context)
		{
			Reference reference = null;
			GetParameterByNameSpecifier getParameterByNameSpecifier = new GetParameterByNameSpecifier(parentReferenceIdentifier, workspaceHandle, parameterName, context.Context);

			try
			{
				// Goes through the public GetParameterByName, so a missing parameter arrives as a
				// NotFound status rather than as null.
				GetParameterByNameResult getParameterResult = this.GetParameterByName(getParameterByNameSpecifier, context);

				if (getParameterResult.Status.IsSuccessful)
				{
					reference = getParameterResult.Parameter;
				}
				else
				{
					LogEntry logEntry = new LogEntry("GetParameterByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", parameterName));
					this._logger.Log(logEntry);
					// The failure status wraps the inner lookup status, so the NotFound cause
					// stays visible to the caller.
					return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed, getParameterResult.Status), reference);
				}
			}
			catch (StatusException exp)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exp);
				this._logger.Log(logEntry);
				// A StatusException from the service or the builder becomes a
				// GetParameterByNameException status with a null reference, and nothing is
				// rethrown.
				return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameException, exp.Status), null);
			}

			return new TranslateMonikerResult(new ConfigurationStatus(), reference);
		}

		/// <summary>
		/// Makes the element of value array translate moniker result.
		/// </summary>
		/// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
		/// <param name="workspaceHandle">The WorkspaceHandle object.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="index">The index.</param>
		/// <param name="context">The context.</param>
		/// <returns>The TranslateMonikerResult object.</returns>
		private TranslateMonikerResult MakeElementOfValueArrayTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string parameterName, uint index, CallHandleContext context)
		{
			Reference reference = null;

			EddParameterByNameSpecifier tempEddParameterByNameSpecifier = new EddParameterByNameSpecifier(parentReferenceIdentifier, parameterName, context);

			Status tempStatus;
			try
			{
				// Queries the service directly rather than through GetParameterByName, so a
				// missing parameter shows up here as null.
				var eddParameterByNameResult = this._eddService.GetParameterByName(tempEddParameterByNameSpecifier);

				if (eddParameterByNameResult == null)
				{
					LogEntry logEntry = new LogEntry("GetParameterByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", parameterName));
					this._logger.Log(logEntry);
					return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed), null);
				}
				else
				{
					// The parameter is built only to obtain its identifier, whose Elements
					// attribute child holds the array's entries.
					GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier = new GetChildByAttributeKeywordSpecifier(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(eddParameterByNameResult, parentReferenceIdentifier).Identifier, workspaceHandle, AttributeKeyword.Elements, context.Context);
					var getChildResult = this.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, context);

					if (!getChildResult.Status.IsSuccessful)
					{
						LogEntry logEntry1 = new LogEntry("GetChildByAttributeKeyword failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
						logEntry1.ExtendedProperties.Add("AttributeKeyword", "AttributeKeyword.Elements");
						this._logger.Log(logEntry1);
						return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.ReferenceArrayInvalid, getChildResult.Status), null);
					}
					else
					{
						// The index is already zero-based here, having been reduced by one in
						// GetParameterByMoniker.
						EddChildByIndexSpecifier eddChildByIndexSpecifier = new EddChildByIndexSpecifier(getChildResult.Child.Identifier, index, context);
						try
						{
							var eddChildByIndexResult = this._eddService.GetChildByIndex(eddChildByIndexSpecifier);

							if (eddChildByIndexResult == null)
							{
								LogEntry logEntry = new LogEntry("GetChildByIndex failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
								logEntry.ExtendedProperties.Add("Index", string.Format("Invalid index '{0}'", index));
								this._logger.Log(logEntry);
								// A missing element is IndexInvalid. The inner status wraps the
								// earlier, successful elements lookup, and the bad index appears
								// only in the log.
								tempStatus = new ConfigurationStatus(ConfigurationStatusCode.IndexInvalid, getChildResult.Status);
							}
							else
							{
								// The element is built by the builder for the Elements child's
								// resolved type, with that child as its parent.
								reference = this._referenceBuilderLocator.GetReferenceBuilder(eddChildByIndexSpecifier.DdItemReferenceIdentifier.ResolvedItemType).Build(eddChildByIndexResult, eddChildByIndexSpecifier.DdItemReferenceIdentifier);
								tempStatus = reference != null ? new ConfigurationStatus() : new ConfigurationStatus(ConfigurationStatusCode.ReferenceArrayInvalid);
							}

							return new TranslateMonikerResult(tempStatus, reference);
						}
						catch (StatusException ex)
						{
							LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
							logEntry.ExtendedProperties.Add("Exception", ex);
							this._logger.Log(logEntry);
							// Failures in the index stage are reported as
							// ReferenceBuilderException. Failures earlier, in the parameter or
							// elements stage, reach the outer catch and are reported as
							// GetParameterByNameException.
							return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, ex.Status), reference);
						}
					}
				}
			}
			catch (StatusException exp)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exp);
				this._logger.Log(logEntry);
				return new TranslateMonikerResult(new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameException, exp.Status), reference);
			}
		}

		/// <summary>
		/// BitVariableTranslateMonikerResult
		/// </summary>
		/// <param name="parentReferenceIdentifier">The ReferenceIdentifier object.</param>
		/// <param name="workspaceHandle">The WorkspaceHandle object.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="itemId">The item id.</param>
		/// <param name="context">The context.</param>
		/// <returns>The TranslateMonikerResult object.</returns>
		private TranslateMonikerResult MakeBitVariableTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string parameterName, uint itemId, CallHandleContext context)
		{
			Reference reference = null;

			EddParameterByNameSpecifier tempEddParameterByNameSpecifier = new EddParameterByNameSpecifier(parentReferenceIdentifier, parameterName, context);

			Status tempStatus;

			try
			{
				var eddParameterByNameResult = this._eddService.GetParameterByName(tempEddParameterByNameSpecifier);

				if (eddParameterByNameResult == null)
				{
					LogEntry logEntry = new LogEntry("GetParameterByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", parameterName));
					this._logger.Log(logEntry);
					tempStatus = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed);
				}
				else
				{
					List<ReferenceIdentifierElement> referenceIdentifierElements = new List<ReferenceIdentifierElement>();
					// Only an IdedNonValueItemReferenceIdentifier parent contributes its key
					// elements to the bit's key. Any other parent contributes nothing, so the key
					// starts at the parameter.
					IdedNonValueItemReferenceIdentifier parentItemReferenceIdentifier = tempEddParameterByNameSpecifier.ParentReferenceIdentifier as IdedNonValueItemReferenceIdentifier;

					if (parentItemReferenceIdentifier != null)
					{
						referenceIdentifierElements.AddRange(((IdedItemReferenceIdentifier)parentItemReferenceIdentifier).AttributeAccessKey.KeyElements);
					}

					// The bit key is formed as parent key elements, then the parameter's first key
					// element, then a BitEnumeration element carrying the bit number. For parent
					// key [E1, E2], parameter element P and moniker "NAME!5", the key is [E1, E2,
					// P, (BitEnumeration, 5)].
					ReferenceIdentifierElement parameterElement = eddParameterByNameResult.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ElementAt(0);

					referenceIdentifierElements.Add(parameterElement);
					referenceIdentifierElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.BitEnumeration, itemId));

					CompoundKey bitEnumCompundKey = new CompoundKey(referenceIdentifierElements);

					// The new identifier reuses the parameter's features, so the bit reference
					// describes the same underlying variable.
					EddServiceReference bitEnumEddServiceReference = new EddServiceReference(
						new EddServiceReferenceIdentifier(ItemTypeEnum.BitEnumeration, bitEnumCompundKey),
						eddParameterByNameResult.Features);

					// Built with the Parameter builder. A null result becomes a
					// ReferenceArrayInvalid status, not an exception.
					reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(bitEnumEddServiceReference, parentReferenceIdentifier);
					tempStatus = reference != null ? new ConfigurationStatus() : new ConfigurationStatus(ConfigurationStatusCode.ReferenceArrayInvalid);
				}
			}
			catch (StatusException ex)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", ex);
				this._logger.Log(logEntry);
				// Unlike the other helpers, this one has a single return. Both the catch and the
				// branches only set tempStatus.
				tempStatus = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameException, ex.Status);
			}

			return new TranslateMonikerResult(tempStatus, reference);
		}

		/// <summary>
		/// Builds some flavor of reference that represents an element from within a record (even if itself a record).
		/// </summary>
		/// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
		/// <param name="workspaceHandle">The workspace handle.</param>
		/// <param name="monikerComponents">The monikerComponents component parts.</param>
		/// <param name="context">The context.</param>
		/// <returns>
		/// A TranslateMonikerResult object.
		/// </returns>
		private TranslateMonikerResult MakeMemberOfRecordTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, IEnumerable<string> monikerComponents, CallHandleContext context)
		{
			Reference reference = null;
			Status status;

			// We know these collections are IList since we are converting all non-IList incoming pieces to list, so we just need to check for it
			IList<string> monikerParts;
			if (!(monikerComponents is IList<string> monikerComponentsLists))
			{
				monikerParts = monikerComponents.ToList();
			}
			else
			{
				monikerParts = monikerComponentsLists;
			}

			// Component 0 is the record parameter's name. Component 2 is the member name, and the
			// component between them is the member keyword that GetMonikerType matched.
			var tempGetParameterByNameSpecifier = new GetParameterByNameSpecifier(parentReferenceIdentifier, workspaceHandle, monikerParts[0], context.Context);
			try
			{
				GetParameterByNameResult getParameterResult = this.GetParameterByName(tempGetParameterByNameSpecifier, context);

				if (getParameterResult.Status.IsSuccessful)
				{
					// The member is searched in the record's Members attribute child, not directly
					// under the parameter.
					GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier = new GetChildByAttributeKeywordSpecifier(getParameterResult.Parameter.Identifier, workspaceHandle, AttributeKeyword.Members, context.Context);

					var getChildResult = this.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, context);
					var tempName = monikerParts[2];

					EddChildByNameSpecifier eddChildByNameSpecifier =
					new EddChildByNameSpecifier(
						getChildResult.Child.Identifier,
						tempName,
						context);

					try
					{
						// The search uses record member names. A null result is logged and
						// reported as ReferenceBuilderException.
						var eddChildByNameResult = this._eddService.GetChildByRecordMemberName(eddChildByNameSpecifier);

						if (eddChildByNameResult == null)
						{
							LogEntry logEntry = new LogEntry("GetChildByRecordMemberName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
							logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", tempName));
							this._logger.Log(logEntry);
							status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException);
						}
						else
						{
							// The member is built by the builder for the Members child's type,
							// with that child as parent.
							reference = this._referenceBuilderLocator.GetReferenceBuilder(eddChildByNameSpecifier.DdItemReferenceIdentifier.ResolvedItemType).Build(eddChildByNameResult, eddChildByNameSpecifier.DdItemReferenceIdentifier);

							int tempLength = monikerParts.Count;

							// A final all-digit component selects a bit inside the member. For
							// [REC, keyword, FIELD, "4"], FIELD is found and bit 4 is appended to
							// its key. The member's identifier must be an
							// IdedValueItemReferenceIdentifier for the cast that follows.
							if (monikerParts[tempLength - 1].All(char.IsDigit))
							{
								var tempDdItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)reference.Identifier;
								List<ReferenceIdentifierElement> tempList =
									((IdedItemReferenceIdentifier)tempDdItemReferenceIdentifier).AttributeAccessKey.KeyElements.ToList();

								tempList.Add(
									new ReferenceIdentifierElement(
										ItemTypeEnum.BitEnumeration,
										Convert.ToUInt32(monikerParts[tempLength - 1])));

								CompoundKey key = new CompoundKey(tempList);

								EddServiceReference eddServiceReference = new EddServiceReference(
									new EddServiceReferenceIdentifier(ItemTypeEnum.BitEnumeration, key),
									eddChildByNameResult.Features);

								// The bit reference is built with the Parameter builder under the
								// moniker's parent identifier, not under the Members child.
								reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(eddServiceReference, parentReferenceIdentifier);

								if (reference != null)
								{
									status = new ConfigurationStatus();
								}
								else
								{
									LogEntry logEntry = new LogEntry("BuildReference failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
									logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", tempGetParameterByNameSpecifier.ParameterName));
									this._logger.Log(logEntry);
									status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException);
								}
							}
							else
							{
								status = new ConfigurationStatus();
							}
						}
					}
					catch (StatusException ex)
					{
						LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
						logEntry.ExtendedProperties.Add("Exception", ex);
						this._logger.Log(logEntry);
						// Failures from the member stage become ReferenceBuilderException.
						// Failures from the parameter stage reach the outer catch as
						// GetParameterByNameException.
						status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, ex.Status);
					}
				}
				else
				{
					LogEntry logEntry = new LogEntry("GetParameterByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", tempGetParameterByNameSpecifier.ParameterName));
					this._logger.Log(logEntry);
					status = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed, getParameterResult.Status);
				}
			}
			catch (StatusException exp)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exp);
				this._logger.Log(logEntry);
				status = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameException, exp.Status);
			}

			return new TranslateMonikerResult(status, reference);
		}

		/// <summary>
		/// Makes the member of munged record translate moniker result.
		/// </summary>
		/// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
		/// <param name="workspaceHandle">The workspace handle.</param>
		/// <param name="parameterName">The parameter name.</param>
		/// <param name="memberName">Name of the member.</param>
		/// <param name="context">The context.</param>
		/// <returns>The TranslateMonikerResult object.</returns>
		private TranslateMonikerResult MakeMemberOfMungedRecordTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, string parameterName, string memberName, CallHandleContext context)
		{
			Reference reference = null;
			Status status;

			var tempGetParameterByNameSpecifier = new GetParameterByNameSpecifier(parentReferenceIdentifier, workspaceHandle, parameterName, context.Context);

			try
			{
				GetParameterByNameResult getParameterResult = this.GetParameterByName(tempGetParameterByNameSpecifier, context);
				if (getParameterResult.Status.IsSuccessful)
				{
					GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier = new GetChildByAttributeKeywordSpecifier(getParameterResult.Parameter.Identifier, workspaceHandle, AttributeKeyword.Members, context.Context);

					EddChildByNameSpecifier eddChildByNameSpecifier =
						new EddChildByNameSpecifier(
							this.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, context).Child.Identifier,
							memberName,
							context);

					try
					{
						var eddChildByNameResult = this._eddService.GetChildByRecordMemberName(eddChildByNameSpecifier);

						if (eddChildByNameResult == null)
						{
							status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException);
						}
						else
						{
							// The member's SymbolName feature is read as a string and then
							// resolved as a parameter of its own. The member is returned as that
							// standalone parameter, not as a child of the record.
							string mungedMemberName = eddChildByNameResult.LookUpFeature(FeatureType.SymbolName).Value.ToString();
							EddParameterByNameSpecifier eddParameterByNameSpecifier =
								new EddParameterByNameSpecifier(
									parentReferenceIdentifier,
									mungedMemberName,
									context);

							// The looked-up name is resolved under the moniker's parent
							// identifier, the same level as the record itself.
							var eddParameterByNameResult = this._eddService.GetParameterByName(eddParameterByNameSpecifier);

							if (eddParameterByNameResult == null)
							{
								status = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed);
							}
							else
							{
								reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Parameter).Build(eddParameterByNameResult, eddParameterByNameSpecifier.ParentReferenceIdentifier);
								status = reference != null ? new ConfigurationStatus() : new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed);
							}
						}
					}
					catch (StatusException ex)
					{
						// This branch reports ReferenceBuilderException without writing a log
						// entry, unlike the parameter-stage failure below.
						status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, ex.Status);
					}
				}
				else
				{
					LogEntry logEntry = new LogEntry("GetParameterByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ParameterName", string.Format("Parameter '{0}' is not defined in the DD", tempGetParameterByNameSpecifier.ParameterName));
					this._logger.Log(logEntry);
					status = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameFailed, getParameterResult.Status);
				}
			}
			catch (StatusException exp)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exp);
				this._logger.Log(logEntry);
				status = new ConfigurationStatus(ConfigurationStatusCode.GetParameterByNameException, exp.Status);
			}

			return new TranslateMonikerResult(status, reference);
		}

		/// <summary>
		/// Makes the item array translate moniker result.
		/// </summary>
		/// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
		/// <param name="workspaceHandle">The workspace handle.</param>
		/// <param name="monikerComponents">The moniker components.</param>
		/// <param name="context">The context.</param>
		/// <returns>The TranslateMonikerResult object.</returns>
		private TranslateMonikerResult MakeItemArrayTranslateMonikerResult(ReferenceIdentifier parentReferenceIdentifier, WorkspaceHandle workspaceHandle, IEnumerable<string> monikerComponents, CallHandleContext context)
		{
			Reference reference = null;
			Status status = null;

			// We know these collections are IList since we are converting all non-IList incoming pieces to list, so we just need to check for it
			IList<string> monikerParts;
			if (!(monikerComponents is IList<string> monikerComponentsLists))
			{
				monikerParts = monikerComponents.ToList();
			}
			else
			{
				monikerParts = monikerComponentsLists;
			}

			// Component 1 is the reference array's name. Component 3, read later, is its index,
			// and that index is passed on without the one-based adjustment used for
			// ElementOfValueArray.
			EddReferenceArrayByNameSpecifier tempEddReferenceArrayByNameSpecifier = new EddReferenceArrayByNameSpecifier(parentReferenceIdentifier, monikerParts[1], context);

			try
			{
				var eddReferenceArrayByNameResult = this._eddService.GetReferenceArrayByName(tempEddReferenceArrayByNameSpecifier);

				if (eddReferenceArrayByNameResult == null)
				{
					LogEntry logEntry = new LogEntry("GetReferenceArrayByName failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
					logEntry.ExtendedProperties.Add("ReferenceArrayName", string.Format("ReferenceArray '{0}' is not defined in the DD", tempEddReferenceArrayByNameSpecifier.ReferenceArrayName));
					this._logger.Log(logEntry);
					status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException);
				}
				else
				{
					// The Elements lookup uses an identifier made from the array's first key
					// element and resolved type, not from a built reference.
					GetChildByAttributeKeywordSpecifier getChildByAttributeKeywordSpecifier = new GetChildByAttributeKeywordSpecifier(new IdedNonValueItemReferenceIdentifier(eddReferenceArrayByNameResult.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ElementAt(0).ItemId, eddReferenceArrayByNameResult.EddServiceReferenceIdentifier.ResolvedItemType), workspaceHandle, AttributeKeyword.Elements, context.Context);

					var getChildResult = this.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, context);

					if (!getChildResult.Status.IsSuccessful)
					{
						LogEntry logEntry = new LogEntry("GetChildByAttributeKeyword failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
						logEntry.ExtendedProperties.Add("AttributeKeyword", "AttributeKeyword.Elements");
						this._logger.Log(logEntry);
						status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, getChildResult.Status);
					}
					else
					{
						// The index is parsed outside the inner try, so a non-numeric component 3
						// throws FormatException to the caller.
						GetChildByIndexSpecifier getChildByIndexSpecifier = new GetChildByIndexSpecifier(getChildResult.Child.Identifier, workspaceHandle, Convert.ToUInt32(monikerParts[3]), context.Context);

						try
						{
							var getChildByIndexResult = this.GetChildByIndex(getChildByIndexSpecifier, context);

							if (!getChildByIndexResult.Status.IsSuccessful)
							{
								LogEntry logEntry = new LogEntry("GetChildByIndex failed.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
								logEntry.ExtendedProperties.Add("Index", string.Format("Invalid index '{0}'", getChildByIndexSpecifier.Index));
								this._logger.Log(logEntry);
								status = new ConfigurationStatus(ConfigurationStatusCode.IndexInvalid, getChildByIndexResult.Status);
							}
							else
							{
								int tempCount = monikerParts.Count;

								// More than four components continue into the indexed element's
								// Members child and select the member named by component 5.
								if (tempCount > 4)
								{
									getChildByAttributeKeywordSpecifier = new GetChildByAttributeKeywordSpecifier(getChildByIndexResult.Child.Identifier, workspaceHandle, AttributeKeyword.Members, context.Context);

									var getMembersResult = this.GetChildByAttributeKeyword(getChildByAttributeKeywordSpecifier, context);

									if (!getMembersResult.Status.IsSuccessful)
									{
										status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, getMembersResult.Status);
									}
									else
									{
										var getChildByNameSpecifier =
										new GetChildByNameSpecifier(
											getMembersResult.Child.Identifier,
											workspaceHandle,
											monikerParts[5],
											context.Context);

										try
										{
											var getChildByNameResult = this.GetChildByName(getChildByNameSpecifier, context);

											if (getChildByNameResult != null)
											{
												reference = getChildByNameResult.Child;
												// A disposed EDD side gives a null child from
												// GetChildByName, which becomes
												// ReferenceArrayInvalid.
												status = reference != null ? new ConfigurationStatus() : new ConfigurationStatus(ConfigurationStatusCode.ReferenceArrayInvalid);
											}
										}
										catch (StatusException ex)
										{
											status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, ex.Status);
										}
									}
								}
								else if (tempCount == 4 && monikerParts[3].All(char.IsDigit))
								{
									reference = getChildByIndexResult.Child;
									status = new ConfigurationStatus();
								}
								else
								{
									// Reached when component 3 parses as a number but is not all
									// digits, such as "+3". The result is IndexInvalid, with an
									// inner status carrying the message.
									status = new ConfigurationStatus(ConfigurationStatusCode.IndexInvalid, new Status("Invalid moniker found", StatusType.Ok, (Status)null, false));
								}
							}
						}
						catch (StatusException ex)
						{
							LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
							logEntry.ExtendedProperties.Add("Exception", ex);
							this._logger.Log(logEntry);
							status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceArrayInvalid, ex.Status);
						}
					}
				}
			}
			catch (StatusException exp)
			{
				LogEntry logEntry = new LogEntry("StatusException occurred.", new List<string> { "General", "ReferenceListBuilder" }, null, System.Diagnostics.TraceEventType.Error);
				logEntry.ExtendedProperties.Add("Exception", exp);
				this._logger.Log(logEntry);
				status = new ConfigurationStatus(ConfigurationStatusCode.ReferenceBuilderException, exp.Status);
			}

			return new TranslateMonikerResult(status, reference);
		}

		/// <summary>
		/// Gets the action set.
		/// </summary>
		/// <param name="actionSetSpecifier">The action set specifier.</param>
		/// <param name="context">The context.</param>
		/// <returns>The reference.</returns>
		public GetActionSetResult GetActionSet(GetActionSetSpecifier actionSetSpecifier, CallHandleContext context)
		{
			// Actions come from the service's method set, and each is built with the Action
			// builder.
			var eddReferences = this._eddService.GetMethodSet(actionSetSpecifier.ParentReferenceIdentifier, context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Action), eddReferences, actionSetSpecifier.ParentReferenceIdentifier);

			return new GetActionSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets a action with the given name in a context
		/// </summary>
		/// <param name="actionByNameSpecifier">The GetActionByNameSpecifier object</param>
		/// <param name="context">The context</param>
		/// <returns>The AD reference</returns>
		public GetActionByNameResult GetActionByName(GetActionByNameSpecifier actionByNameSpecifier, CallHandleContext context)
		{
			EddServiceReference eddServiceReference;
			ConfigurationStatus status;
			Reference reference;
			if (actionByNameSpecifier == null)
			{
				throw new ArgumentNullException("actionByNameSpecifier");
			}

			EddActionByNameSpecifier eddActionByNameSpecifier = new EddActionByNameSpecifier(actionByNameSpecifier.ParentReferenceIdentifier, actionByNameSpecifier.ActionSymbolName, context);
			// Same by-name pattern: null from the service becomes NotFound, and a found action is
			// built with the Action builder.
			eddServiceReference = this._eddService.GetActionByName(eddActionByNameSpecifier);

			if (eddServiceReference == null)
			{
				status = new ConfigurationStatus(CommonStatus.NotFound);
				reference = null;
			}
			else
			{
				reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Action).Build(eddServiceReference, actionByNameSpecifier.ParentReferenceIdentifier);
				status = new ConfigurationStatus();
			}

			return new GetActionByNameResult(status, reference);
		}

		/// <summary>
		/// Gets the top level menu with the passed in name.
		/// </summary>
		/// <param name="topLevelMenuByNameSpecifier">The GetTopLevelMenuByNameSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetTopLevelMenuByNameResult object.</returns>
		public GetTopLevelMenuByNameResult GetTopLevelMenuByName(GetTopLevelMenuByNameSpecifier topLevelMenuByNameSpecifier, CallHandleContext context)
		{
			Reference topLevelMenuByName = null;
			Status status;

			if (topLevelMenuByNameSpecifier == null)
			{
				throw new ArgumentNullException("topLevelMenuByNameSpecifier");
			}

			// Fetches every top-level menu and filters them here, because the menu builder offers
			// no lookup by name.
			GetTopLevelMenusResult getTopLevelMenusResult = this.GetTopLevelMenus(new GetTopLevelMenuSpecifier(topLevelMenuByNameSpecifier.ParentReferenceIdentifier, topLevelMenuByNameSpecifier.Context), context);
			switch (getTopLevelMenusResult.Status.IsSuccessful)
			{
				case true:
					foreach (var menu in getTopLevelMenusResult.Menus)
					{
						// Each menu's DdItem must be a Menu, or the cast throws. Names are
						// compared with ==, so the match is exact and case-sensitive, and the
						// first matching menu wins.
						Menu menuItem = (Menu)menu.DdItem;
						if (((IdedItem)menuItem).Name == topLevelMenuByNameSpecifier.TopLevelMenuName)
						{
							topLevelMenuByName = menu;
							break;
						}
					}

					// A match keeps the list query's status, a miss becomes NotFound, and a failed
					// list query passes its status through unchanged.
					status = topLevelMenuByName != null ? getTopLevelMenusResult.Status : new ConfigurationStatus(CommonStatus.NotFound);
					break;

				default:
					status = getTopLevelMenusResult.Status;
					break;
			}

			return new GetTopLevelMenuByNameResult(status, topLevelMenuByName);
		}

		/// <summary>
		/// Gets the block with the given name in a context
		/// </summary>
		/// <param name="blockByNameSpecifier">The GetBlockByNameSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The AD reference</returns>
		public GetBlockByNameResult GetBlockByName(GetBlockByNameSpecifier blockByNameSpecifier, CallHandleContext context)
		{
			// No null handling: the service result goes straight to the Block builder and the
			// status is always success. BuildEddParameterByNameSpecifier depends on this to reach
			// the block's identifier.
			EddServiceReference eddServiceReference = this._eddService.GetBlockByName(blockByNameSpecifier.BlockName, context);
			Reference reference = this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Block).Build(eddServiceReference, blockByNameSpecifier.ParentReferenceIdentifier);
			return new GetBlockByNameResult(new ConfigurationStatus(), reference);
		}

		/// <summary>
		/// Gets a set of blocks within the current device context.
		/// </summary>
		/// <param name="blockSetSpecifier">The GetBlockSetSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The block set.</returns>
		public GetBlockSetResult GetBlockSet(GetBlockSetSpecifier blockSetSpecifier, CallHandleContext context)
		{
			// The service is asked for blocks from the context alone. The specifier only supplies
			// the parent identifier for the built references.
			var eddReferences = this._eddService.GetBlockSet(context);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Block), eddReferences, blockSetSpecifier.ParentReferenceIdentifier);

			return new GetBlockSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets the collection set.
		/// </summary>
		/// <param name="collectionSetSpecifier">The collection set specifier.</param>
		/// <param name="context">The context.</param>
		/// <returns>The collection reference</returns>
		public GetCollectionSetResult GetCollectionSet(GetCollectionSetSpecifier collectionSetSpecifier, CallHandleContext context)
		{
			ReferenceIdentifier blockRefId;
			// Picks the parent for the built collections. An attribute-access identifier with a
			// BlockA element gives its block's identifier; one without gives a fresh configuration
			// identifier; any other identifier is used as is.
			switch (collectionSetSpecifier.ParentReferenceIdentifier)
			{
				case IDdAttributeAccessIdentifier parentRefId:
					if (parentRefId.AttributeAccessKey.KeyElements.Any(keyElement => keyElement.ItemType == ItemTypeEnum.BlockA))
					{
						blockRefId = new ReferenceIdentifierBuilder().RetrieveBlockRefId((IdedItemReferenceIdentifier)collectionSetSpecifier.ParentReferenceIdentifier);
						break;
					}

					blockRefId = new ConfigurationReferenceIdentifier();
					break;

				default:
					blockRefId = collectionSetSpecifier.ParentReferenceIdentifier;
					break;
			}

			// The service is still queried with the caller's original parent identifier. Only the
			// building step uses the parent chosen above.
			EddCollectionSetSpecifier tempEddCollectionSetSpecifier = new EddCollectionSetSpecifier(collectionSetSpecifier.ParentReferenceIdentifier, context);
			var eddReferences = this._eddService.GetCollectionSet(tempEddCollectionSetSpecifier);
			var references = BuildReferences(this._referenceBuilderLocator.GetReferenceBuilder(ItemTypeEnum.Collection), eddReferences, blockRefId);

			return new GetCollectionSetResult(new ConfigurationStatus(), references);
		}

		/// <summary>
		/// Gets the command transaction definition for the given command and transaction numbers.
		/// </summary>
		/// <param name="sp">The GetCommandDefinitionByNumberAndTransactionSpecifier object.</param>
		/// <param name="context">The context.</param>
		/// <returns>The GetCommandDefinitionByNumberAndTransactionResult object.</returns>
		public GetCommandDefinitionByNumberAndTransactionResult GetCommandDefinitionByNumberAndTransaction(GetCommandDefinitionByNumberAndTransactionSpecifier sp, CallHandleContext context)
		{
			ICommandTransaction transaction = null;
			// If no definition is found, the method returns this default status with a null
			// transaction instead of an error.
			Status status = new Status();

			EddServiceCommandTransactionDefinition commandDefinition;

			try
			{
				commandDefinition = this._eddService.GetCommandTransactionDefinitionByCommandNumber(context, sp.CommandNumber, sp.TransactionNumber);

				if (commandDefinition != null)
				{
					status = new Status(null, StatusType.Ok, true);
					transaction = commandDefinition.Transaction;
				}
			}
			catch (StatusException exception)
			{
				// StatusException is caught first so its status is kept inside the wrapper. Any
				// other exception keeps only its message. Neither is rethrown.
				status = new ConfigurationStatus(ConfigurationStatusCode.GetCommandTransactionDefinitionException, new EddWrapperStatus(exception.Status));
			}
			catch (Exception exception)
			{
				status = new ConfigurationStatus(ConfigurationStatusCode.GetCommandTransactionDefinitionException, new EddWrapperStatus(exception.Message));
			}

			return new GetCommandDefinitionByNumberAndTransactionResult(status, transaction);
		}
	}
}
