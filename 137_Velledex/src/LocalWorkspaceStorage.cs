/*
 * Keeps list containers in the local data item workspace in step with a sync service, so that list
 * elements can be inserted, deleted and counted when the list's data reaches variables held
 * locally. Each public list method first asks HasListDataChanged whether the list's item tree
 * reaches a variable the EDD service reports as local. If none is found, the method returns an
 * empty result or zero and leaves the workspace alone. Otherwise it finds the list container,
 * rebuilding it from the sync service's stored element count and values when it is absent. It then
 * clears the sync service's element values for the list, changes the container, and returns the
 * elements whose positions shifted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Data;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Adds list editing on top of DataItemWorkspace; the EDD service and sync service are kept for the
/// lifetime of the instance.
/// </summary>
public class LocalWorkspaceStorage : DataItemWorkspace, ILocalWorkspaceStorage
{
    /// <summary>
    /// Holds stored list element counts and values; it is read to rebuild a missing container and
    /// cleared before each insert or delete.
    /// </summary>
    private readonly ISyncService _syncService;
    private readonly IEddService _eddService;
    protected readonly ILogger logger;

    public LocalWorkspaceStorage(IDataItemFactory dataItemFactory, IEnumerable<IVariableValidator> variableValidators, IEddService eddService, ILogger logger, ISyncService syncService)
        : base(dataItemFactory, variableValidators)
    {
        _syncService = syncService;
        this.logger = logger;
        _eddService = eddService;
    }

    #region MethodsForLists

    /// <summary>
    /// Inserts a new empty element to the existing list at the given insert location
    /// </summary>
    /// <param name="listRid">The list's reference identifier</param>
    /// <param name="index">The index where the element should be inserted</param>
    /// <param name="systemId">System Id</param>
    /// <param name="dataSource">The data source</param>
    /// <param name="context">A value that wraps up all user input and reported errors from a specific interaction</param>
    /// <param name="valuePairs">List of identifier value pairs. Is based on data objectives from ide.</param>
    /// <returns>The shifted list elements, or an empty list if the list holds no local data.</returns>
    public List<IdentifiedValue> ListInsert(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context, IList<WriteValueInfo> valuePairs)
    {
        // The last key element names the list item itself, and its id and type start the recursive
        // locality check.
        ReferenceIdentifierElement lastElement = listRid.AttributeAccessKey.KeyElements.ToArray().Last();
        if (!HasListDataChanged((DdItemReferenceIdentifier)listRid, lastElement.ItemId, lastElement.ItemType, context))
        {
            // No local variable under the list, so no local element exists to shift.
            return new List<IdentifiedValue>();
        }

        IList target = (IList)GetContainer(systemId, listRid);
        if (target == null)
        {
            // A missing container is rebuilt from the sync service. If the stored count is zero
            // nothing is built, the second lookup still gives null, and an empty container is
            // created instead.
            ReadNonValueItemPerformedAfterListInsert(listRid, systemId, context, dataSource);
            target = (IList)GetContainer(systemId, listRid);
            if (target == null)
            {
                target = (IList)CreateContainer(systemId, listRid, dataSource, _eddService, context);
            }
        }

        // Stored element values are dropped before the container changes, so the sync service
        // keeps no values filed under the old positions.
        _syncService.DeleteListElementValues(listRid);
        // For example, inserting at index 1 into a three-element list moves the old elements 1 and
        // 2 to positions 2 and 3.
        target.ListInsert(index);

        foreach (var value in valuePairs)
        {
            // Each supplied value first gets its data item path created inside the list, then is
            // written through UpdateVariableValue.
            target.Create(systemId, value.ValueIdentifier.ValueAccessKey.KeyElements.ToList(), _eddService, context);
            UpdateVariableValue(value.ValueIdentifier, context, systemId, dataSource, value.Value);
        }

        // Reports the elements from the insert position onward, which now sit at new positions.
        return target.GetShiftedListElements(index, listRid, _eddService, this, systemId, context);
    }

    /// <summary>
    /// Deletes an element from an existing list at the given delete location
    /// </summary>
    /// <param name="listRid">The list's reference identifier</param>
    /// <param name="index">The index of the element that should be deleted</param>
    /// <param name="systemId">System Id</param>
    /// <param name="dataSource">The data source</param>
    /// <param name="context">A value that wraps up all user input and reported errors from a specific interaction</param>
    /// <returns>The shifted list elements, or an empty list if the list holds no local data.</returns>
    /// <exception cref="StatusException">If the list container cannot be found.</exception>
    public List<IdentifiedValue> ListDeleteElementAt(IdedNonValueItemReferenceIdentifier listRid, uint index, SystemId systemId, IDataSource dataSource, CallHandleContext context)
    {
        ReferenceIdentifierElement lastElement = listRid.AttributeAccessKey.KeyElements.ToArray().Last();
        if (!HasListDataChanged((DdItemReferenceIdentifier)listRid, lastElement.ItemId, lastElement.ItemType, context))
        {
            return new List<IdentifiedValue>();
        }

        IList target = (IList)GetContainer(systemId, listRid);
        if (target == null)
        {
            ReadNonValueItemPerformedAfterListInsert(listRid, systemId, context, dataSource);
            target = (IList)GetContainer(systemId, listRid);
            if (target == null)
            {
                // Unlike insert, delete never creates an empty container, so a list that is absent
                // both here and in the sync service is reported as ItemNotExist.
                throw new StatusException(new Status(ConfigurationStatusCode.ItemNotExist, StatusType.Bad));
            }
        }

        _syncService.DeleteListElementValues(listRid);
        // The container returns the list count parameter's identifier and new value, or null; a
        // null result makes UpdateListCountParameter do nothing.
        Tuple<DdItemReferenceIdentifier, object> result = target.ListDeleteElementAt(index);
        UpdateListCountParameter(result, context, systemId, dataSource);

        return target.GetShiftedListElements(index, listRid, _eddService, this, systemId, context);
    }

    public uint GetListCount(IdedNonValueItemReferenceIdentifier listRid, SystemId systemId, CallHandleContext context, IDataSource dataSource)
    {
        var lastElement = listRid.AttributeAccessKey.KeyElements.Last();
        if (!HasListDataChanged((DdItemReferenceIdentifier)listRid, lastElement.ItemId, lastElement.ItemType, context))
        {
            // Zero here means the list has no local data, not necessarily that the list is empty.
            return 0;
        }

        IList target = (IList)GetContainer(systemId, listRid);
        if (target != null)
        {
            return target.Count;
        }

        // With no container, the count stored in the sync service is returned, and the container
        // is rebuilt as a side effect when that count is above zero.
        return ReadNonValueItemPerformedAfterListInsert(listRid, systemId, context, dataSource);
    }

    #endregion   

    #region private methods

    private bool IsListCountLocal(IdedValueItemReferenceIdentifier listCountRid, CallHandleContext context)
    {
        return _eddService.IsVariableLocal(listCountRid, context);
    }

    private void UpdateListCountParameter(Tuple<DdItemReferenceIdentifier, object> listCountRidAndValuePair, CallHandleContext context, SystemId systemId, IDataSource dataSource)
    {
        if (listCountRidAndValuePair != null)
        {
            var listCountRid = (IdedValueItemReferenceIdentifier)listCountRidAndValuePair.Item1;
            // The locality flag travels in WriteValueInfo alongside the new count value.
            bool isLocal = IsListCountLocal(listCountRid, context);
            var newListValuePair = new WriteValueInfo((IdedValueItemReferenceIdentifier)listCountRidAndValuePair.Item1, listCountRidAndValuePair.Item2, isLocal);
            var list = new List<WriteValueInfo>() { newListValuePair };

            // Exactly one value is written, so the result is expected to hold one entry; Single
            // throws otherwise.
            var result = dataSource.WriteValues(systemId, list, context, false, true);
            // A failed write is logged with the list count identifier and then raised as
            // FailedUpdatingListCount.
            if (result.Single().Status.IsSuccessful == false)
            {
                LogEntry log = new LogEntry("Updating list count parameter failed.", new List<string>() { "General", "Configuration" }, null, TraceEventType.Error);
                log.ExtendedProperties.Add("List count reference identifier", listCountRid);
                logger.Log(log);
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.FailedUpdatingListCount));
            }
        }
    }

    private void UpdateVariableValue(IdedValueItemReferenceIdentifier valueIdentifier, CallHandleContext context, SystemId systemId, IDataSource dataSource, object newValue)
    {
        // The variable is looked up first and created only when absent; only when both steps give
        // null is the reference reported missing.
        var variable = (IVariable)Get(systemId, valueIdentifier);

        if (variable == null)
        {
            variable = (IVariable)Create(systemId, valueIdentifier, dataSource, _eddService, context);
        }

        if (variable == null)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.TREE_NODE_NOT_FOUND), string.Format("The referenced variable {0} is not found.", valueIdentifier));
        }

        variable.ForceSetValue(systemId, dataSource, _eddService, valueIdentifier, newValue, context);
    }

    private uint ReadNonValueItemPerformedAfterListInsert(IdedNonValueItemReferenceIdentifier list, SystemId systemId, CallHandleContext context, IDataSource dataSource)
    {
        // The stored count decides the rebuild; a count of zero skips it and is still returned.
        var count = _syncService.GetListElementCount(list);
        if (count > 0)
        {
            // Creates the container and then inserts count empty elements at indices 0 to count-1
            // (count 3 inserts at 0, 1 and 2), so the stored values have slots to land in.
            IList target = (IList)CreateContainer(systemId, list, dataSource, _eddService, context);
            uint index = 0;
            while (index < count)
            {//setting the list info again.
                target.ListInsert(index);
                index++;
            }

            IEnumerable<FileElement> listElementValues;
            // Each stored file element carries a parameter identifier and its data, which is
            // written into the rebuilt list as a variable value.
            _syncService.ReadListElementValues(list, out listElementValues);
            foreach (var v in listElementValues)
            {
                UpdateVariableValue(v.ParameterRid, context, systemId, dataSource, v.Value.Data);
            }
        }
        return count;
    }

    /// <summary>
    /// Walks the item tree under a list and returns true when it reaches a variable reported local.
    /// Arrays recurse into their element item, while records, lists and collections return true on
    /// the first child that does. Any other type throws ITEM_TYPE_NOT_SUPPORTED. The rid argument
    /// stays the list's identifier at every depth; only itemId and type change.
    /// </summary>
    private bool HasListDataChanged(DdItemReferenceIdentifier rid, uint itemId, ItemTypeEnum type, CallHandleContext context)
    {
        try
        {
            ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
            switch (type)
            {
                case ItemTypeEnum.Variable:
                    {
                        // A variable ends the walk: its rid is built by appending the variable to
                        // the list rid, and its locality is the answer.
                        DdItemReferenceIdentifier variableRid = referenceIdentifierBuilder.CreateValueAppendedReferenceIdentifier(rid, type, itemId);
                        return IsListCountLocal((IdedValueItemReferenceIdentifier)variableRid, context);
                    }

                case ItemTypeEnum.ReferenceArray: // FALLTHROUGH
                case ItemTypeEnum.ValueArray:
                    {
                        DdItemReferenceIdentifier arrayRid = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier((ReferenceIdentifier)rid, type, itemId);
                        // Only the ValueType attribute is requested, because it names the array's
                        // element item.
                        EddAttributesSpecifier specifier = new EddAttributesSpecifier(arrayRid, new[] { new AttributeSpecifier(AttributeNameEnum.ValueType) }, context);

                        IEnumerable<AttributeResult> queryResult = _eddService.GetAttributes(specifier);
                        AttributeResult attributeResult = queryResult.FirstOrDefault(ar => ar.AttributeName == AttributeNameEnum.ValueType);
                        // A missing ValueType result and a failed one both raise
                        // FailedGettingAttribute; the failed case also carries the attribute's own
                        // status.
                        if (attributeResult == null)
                        {
                            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.FailedGettingAttribute));
                        }
                        if (!attributeResult.Status.IsSuccessful)
                        {
                            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.FailedGettingAttribute, attributeResult.Status));
                        }

                        // The ValueType attribute value is the item id of the array's element
                        // item. That element's type then decides the check on the next recursive
                        // call.
                        uint arrayIndex = Convert.ToUInt32(attributeResult.Value);
                        // The element item is resolved by id relative to the list rid, and its
                        // last key element supplies the id and type for the next step.
                        ReferenceIdentifierElement lastElement = _eddService.GetItemById((ReferenceIdentifier)rid, arrayIndex, context).EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
                        return HasListDataChanged(rid, lastElement.ItemId, lastElement.ItemType, context);
                    }

                case ItemTypeEnum.Record: // FALLTHROUGH
                case ItemTypeEnum.List: // FALLTHROUGH
                case ItemTypeEnum.Collection:
                    {
                        ItemTypeEnum memberType = (type == ItemTypeEnum.List || type == ItemTypeEnum.Record)
                            ? ItemTypeEnum.Member
                            : ItemTypeEnum.Member;
                        // Builds a rid for the item as a parent whose children are members, so
                        // that its children can be listed.
                        DdItemReferenceIdentifier parentRid = referenceIdentifierBuilder.CreateSimpleRid(rid, type, itemId, memberType);
                        EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(parentRid, context);

                        foreach (EddServiceReference child in _eddService.GetChildren(childrenSpecifier))
                        {
                            // Each child's first key element gives its id and type; the loop stops
                            // at the first child with local data.
                            ReferenceIdentifierElement firstElement = child.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.ToArray()[0];
                            if (HasListDataChanged(rid, firstElement.ItemId, firstElement.ItemType, context))
                            {
                                return true;
                            }
                        }
                        return false;
                    }

                default:
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.ITEM_TYPE_NOT_SUPPORTED));
            }
        }
        catch (ObjectDisposedException)
        {
            // An ObjectDisposedException anywhere in the walk counts as no local data, so callers
            // return an empty list or zero instead of throwing.
            return false;
        }
    }
    #endregion
}
