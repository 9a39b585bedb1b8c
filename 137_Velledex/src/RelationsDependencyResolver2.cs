/*
 * Walks the relation graph of parameter items outward from a set of start items, collecting each
 * reachable item once and reporting items that are reached again as circular dependencies.
 * CreateCallAction seeds the resolved list with the start items and calls BuildDependencies for
 * each one. BuildDependencies opens a temporary call context and asks the EDD service for the
 * item's relation-watch references, plus revert-relevant update references when revertedBy is set.
 * It then recurses into every item not yet resolved. Items are matched by ValueAccessKeyEquals,
 * and the two repeat lists are instance state that keeps growing across calls and feeds the
 * warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

public class RelationsDependencyResolver2 : ICallActionFactory
{
	private readonly IEddService _eddService;
	private readonly ILogger _logger;
	/// <summary>
	/// Circular-item count at the last warning. For example, a first call that finds 2 items logs a
	/// warning and stores 2; a later call still at 2 logs nothing.
	/// </summary>
	private int _circularDependencyDetectedCount;

	/// <summary>
	/// Every dependency that was reached after it had already been resolved, de-duplicated by value
	/// access key and never cleared here.
	/// </summary>
	private readonly List<IdedValueItemReferenceIdentifier>	CircularDependencyItems	= new List<IdedValueItemReferenceIdentifier>();
	/// <summary>
	/// The subset of repeat items that matched the very item whose dependencies were being built.
	/// </summary>
	private readonly List<IdedValueItemReferenceIdentifier>	Items					= new List<IdedValueItemReferenceIdentifier>();
	private readonly ReferenceIdentifierBuilder				referenceIdentifierBuilder;

	public RelationsDependencyResolver2(IEddService eddService, ILogger logger)
	{
		if (eddService == null)
		{
			throw new ArgumentNullException("eddService");
		}

		this._eddService = eddService;
		this._logger = logger;

		// The logger must be non-null, because it is used here at once.
		this._logger.Log(new LogEntry("RelationsDependencyResolver created", new[] { "General", "LifetimeManagement" }, null,
			System.Diagnostics.TraceEventType.Information));
		this.referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
	}

	~RelationsDependencyResolver2()
	{
		// Objects that fail partway through construction can still be finalized, so the logger may
		// be null here.
		if (this._logger == null)
		{
			return;
		}

		this._logger.Log(new LogEntry("RelationsDependencyResolver deleted", new[] { "General", "LifetimeManagement" }, null,
			System.Diagnostics.TraceEventType.Information));
	}

	public ReferenceItemLists CreateCallAction(ICallContextManager callContextManager, CallHandleContext callHandleContext,
		IEnumerable<IdedValueItemReferenceIdentifier> idedValueItemReferenceIdentifiers, bool revertedBy, ILogger logger)
	{
		if (callContextManager == null)
		{
			throw new ArgumentNullException("callContextManager");
		}

		var resolvedItems = new List<IdedValueItemReferenceIdentifier>();
		var itemsWithCircularDependencies = new List<IdedValueItemReferenceIdentifier>();

		// Materializing the input once keeps a lazy sequence from being enumerated twice, by
		// AddRange and by the loop.
		var startItems = idedValueItemReferenceIdentifiers as IList<IdedValueItemReferenceIdentifier> ?? idedValueItemReferenceIdentifiers.ToList();
		// Start items go in before any walk, so reaching one of them later counts as a repeat
		// instead of starting a new recursion.
		resolvedItems.AddRange(startItems);
		foreach (var startItem in startItems)
		{
			BuildDependencies(callContextManager, callHandleContext, startItem, revertedBy,
				ref resolvedItems, ref itemsWithCircularDependencies);
		}

		if (this.CircularDependencyItems.Count != 0)
		{
			var circularDependencyItemsString = new StringBuilder();
			// Starts the item list on a new line after the message text.
			circularDependencyItemsString.AppendLine(string.Format("\n", Array.Empty<object>()));

			foreach (var circularDependencyItem in CircularDependencyItems)
			{
				// Each item appears as a tab-indented "[ItemId:ItemType]" pair, taken from the
				// last element of its attribute access key.
				circularDependencyItemsString.AppendLine(string.Format("\t[{0}:{1}]",
					circularDependencyItem.AttributeAccessKey.KeyElements.Last().ItemId, circularDependencyItem.AttributeAccessKey.KeyElements.Last().ItemType));
			}

			string circularDependencyDetectedString;
			if (CircularDependencyItems.Count == 1)
			{
				circularDependencyDetectedString = string.Format("There is 1 circular dependency parameter: {0} ", circularDependencyItemsString);
			}
			else
			{
				circularDependencyDetectedString = string.Format("There are {0} circular dependency parameters: {1}", CircularDependencyItems.Count, circularDependencyItemsString);
			}

			if (_circularDependencyDetectedCount != CircularDependencyItems.Count)
			{
				logger.Log(new LogEntry(circularDependencyDetectedString, System.Diagnostics.TraceEventType.Warning));
				_circularDependencyDetectedCount = CircularDependencyItems.Count;
			}
		}

		// Unlike the warning above, this one is logged on every call while Items is non-empty.
		if (this.Items.Count != 0)
		{
			var tLogInfoCurrentValueString	= new StringBuilder();
			tLogInfoCurrentValueString.AppendLine(string.Format("\n", Array.Empty<object>()));
			foreach (var tLogInfoCurrentValue in Items)
			{
				tLogInfoCurrentValueString.AppendLine(string.Format("\t[{0}:{1}]",
					tLogInfoCurrentValue.AttributeAccessKey.KeyElements.Last().ItemId, tLogInfoCurrentValue.AttributeAccessKey.KeyElements.Last().ItemType));
			}

			string logMessage;
			if (Items.Count == 1)
			{
				logMessage = string.Format("More info - the parameter that directly causes the circular dependency is: {0}", tLogInfoCurrentValueString);
			}
			else
			{
				logMessage = string.Format("More info - the {0} parameters that directly cause the circular dependencies are: {1}", Items.Count, tLogInfoCurrentValueString);
			}
			logger.Log(new LogEntry(logMessage, System.Diagnostics.TraceEventType.Warning));
		}

		// The first list holds the start items followed by the items found, in discovery order;
		// the second holds the escaped update references that affect revert.
		return new ReferenceItemLists(resolvedItems, itemsWithCircularDependencies);
	}

	private void BuildDependencies(ICallContextManager callContextManager, CallHandleContext callHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, bool revertedBy,
		ref List<IdedValueItemReferenceIdentifier> resolvedItems, ref List<IdedValueItemReferenceIdentifier> itemsWithCircularDependencies)
	{
		var callContext = callContextManager.GetCallContext(callHandle.CallHandle);
		// A child context in the same workspace; its DependencyRecorder supplies extra
		// dependencies below.
		var relationsCallContextHandle = callContextManager.CreateCallContext(callContext.Workspace, callContext.Context.Context, "building dependencies");
		var relationsCallContext = callContextManager.GetCallContext(relationsCallContextHandle.CallHandle);

		try
		{
			var dependentRefIdsOfItem = _eddService.GetRelationWatchRefIds(relationsCallContextHandle, idedValueItemReferenceIdentifier).ToList();

			// Only top-level calls can see true, because the recursion always passes false.
			if (revertedBy)
			{
				var updateRefIds = _eddService.GetUpdateRefIds(relationsCallContextHandle, idedValueItemReferenceIdentifier).ToList();
				var attributeSpecifiers = new List<AttributeSpecifier>
					{
					new AttributeSpecifier(AttributeNameEnum.Handling)
					};

				foreach (var updateRefId in updateRefIds)
				{
					// Rebuilds the reference as a full value reference, with a value access key
					// derived from its attribute access key, so that ValueAccessKeyEquals can
					// compare it.
					var escapedUpdateRefId = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(updateRefId.ResolvedItemType, updateRefId.AttributeAccessKey,
						referenceIdentifierBuilder.MakeValueAccessKey(updateRefId.AttributeAccessKey));

					var specifierAttributesOptions = new EddAttributesSpecifier((DdItemReferenceIdentifier)escapedUpdateRefId, attributeSpecifiers, relationsCallContextHandle);
					// First throws if the service returns no Handling attribute.
					var result = _eddService.GetAttributes(specifierAttributesOptions).First(x => x.AttributeName == AttributeNameEnum.Handling);

					if (!result.Status.IsSuccessful)
					{
						throw new StatusException(result.Status, string.Format("Unable to get handling id for parameter: {0}",
							escapedUpdateRefId.ToFullString()));
					}

					// verify the item has an impact on the revert status of the original item
					if (result.Value == null || (((AttributeHandlingEnum)result.Value) & AttributeHandlingEnum.RevertBy) != 0)
					{
						// A null Handling value counts as revert-relevant too. The unescaped
						// reference is queued here and escaped in the loop below, like the
						// relation-watch references.
						dependentRefIdsOfItem.Add(updateRefId);

						if (!itemsWithCircularDependencies.Any(x => ((DdItemReferenceIdentifier)x).ValueAccessKeyEquals((DdItemReferenceIdentifier)escapedUpdateRefId)))
						{
							itemsWithCircularDependencies.Add(escapedUpdateRefId);
						}
					}
				}
			}

			var dependencyItems = new List<IdedValueItemReferenceIdentifier>();
			// Dependencies recorded in the child context come first, then the escaped
			// relation-watch and update references.
			dependencyItems.AddRange(relationsCallContext.DependencyRecorder.DependencyList);
			foreach (var dependentRefIdOfItem in dependentRefIdsOfItem)
			{
				var escapedDependentRefIdOfItem = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(dependentRefIdOfItem.ResolvedItemType, dependentRefIdOfItem.AttributeAccessKey,
					referenceIdentifierBuilder.MakeValueAccessKey(dependentRefIdOfItem.AttributeAccessKey));
				dependencyItems.Add(escapedDependentRefIdOfItem);
			}

			foreach (var dependencyItem in dependencyItems)
			{
				// Marking the item resolved before recursing is what ends a cycle: a later visit
				// finds it and does not recurse again.
				if (!resolvedItems.Any(x => ((DdItemReferenceIdentifier)dependencyItem).ValueAccessKeyEquals((DdItemReferenceIdentifier)x)))
				{
					resolvedItems.Add(dependencyItem);
					// The child handle is passed on, so the next level's temporary context is
					// created from this one.
					BuildDependencies(callContextManager, relationsCallContextHandle, dependencyItem, false, ref resolvedItems,
						ref itemsWithCircularDependencies);
				}
				else
				{
					if (!CircularDependencyItems.Any(x => ((DdItemReferenceIdentifier)x).ValueAccessKeyEquals((DdItemReferenceIdentifier)dependencyItem)))
					{
						CircularDependencyItems.Add(dependencyItem);
					}

					// The dependency is the current item itself, so it refers directly back to the
					// item being expanded.
					if (((DdItemReferenceIdentifier)dependencyItem).ValueAccessKeyEquals((DdItemReferenceIdentifier)idedValueItemReferenceIdentifier) &&
						!Items.Any(x => ((DdItemReferenceIdentifier)x).ValueAccessKeyEquals((DdItemReferenceIdentifier)dependencyItem)))
					{
						Items.Add(dependencyItem);
					}
				}
			}
		}
		catch (ObjectDisposedException)
		{
			// A disposed object ends only this branch quietly; items resolved so far are kept.
			return;
		}
		finally
		{
			// Runs on every exit, including a thrown StatusException, so each temporary context is
			// destroyed.
			callContextManager.DestroyCallContext(relationsCallContextHandle.CallHandle, "dependencies built");
		}
	}
}
