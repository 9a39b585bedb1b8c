using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Utility class for service action calculations
/// Special case abstraction for HART 5
/// </summary>
public class AttributeSpecifierResolver
{
    private readonly IWorkspaceDirector _workspaceDirector;

    private readonly bool _isAutomation;

    private readonly IProtocol _protocol;

    private readonly bool _isToOnlineView;

    /// <summary>
    /// Only membership is tested with Contains, so the repeated TypeDefinition entry changes nothing. An
    /// attribute on this list stays with the device workspace; every other attribute goes to the
    /// SceneBuilder workspace.
    /// </summary>
    private readonly List<AttributeNameEnum> _Hart5ChildAttributes = new List<AttributeNameEnum>
    {
        AttributeNameEnum.TypeDefinition, AttributeNameEnum.TypeDefinition, AttributeNameEnum.ReferenceArrayElement, AttributeNameEnum.ResponseCodes, AttributeNameEnum.Xref
    };

    /// <summary>
    /// Menu and VarList items keep collection-change subscriptions and child lookups on the device;
    /// any other item type is sent to SceneBuilder.
    /// </summary>
    private readonly List<ItemTypeEnum> _Hart5SubscribeValidParents = new List<ItemTypeEnum>
    {
        ItemTypeEnum.Menu, ItemTypeEnum.VariableList
    };

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="workspaceDirector"></param>
    /// <param name="isAutomation"></param>
    /// <param name="protocol"></param>
    public AttributeSpecifierResolver(IWorkspaceDirector workspaceDirector, bool isAutomation, IProtocol protocol)
    {
        _workspaceDirector = workspaceDirector;
        _isAutomation = isAutomation;
        _protocol = protocol;
        // Exact type comparison, so a subclass of DeviceOnlineView does not count as online. The
        // view is read once here; a later change of view is not seen by this instance.
        _isToOnlineView = _workspaceDirector.View.GetType() == typeof(DeviceOnlineView);
    }

    #region Get Redirection

    /// <summary>
    /// Determine if the Get should be redirected
    /// </summary>
    /// <param name="getAttributesSpecifier"></param>
    /// <returns></returns>
    public List<GetAttributesSpecifier> ExpandGetAttributesSpecifier(GetAttributesSpecifier getAttributesSpecifier)
    {
        var getAttributesSpecifiers = new List<GetAttributesSpecifier>();
        // A null request yields an empty list, so the caller has nothing to dispatch rather than a
        // null entry.
        if (getAttributesSpecifier == null)
        {
            return getAttributesSpecifiers;
        }

        switch (_isToOnlineView)
        {
            case true:
                // If Online view, and is Hart, remote Non-device attributes to maintain service action
                if (!_isAutomation && _protocol is IHartProtocol &&
                    getAttributesSpecifier.WorkspaceHandle.WorkspaceId == WorkspaceIdentifier.WorkspaceId.Device)
                {
                    var deviceAttributeSpecifiers = new List<AttributeSpecifier>();
                    var nonDeviceAttributeSpecifiers = new List<AttributeSpecifier>();
                    foreach (var attributeSpecifier in getAttributesSpecifier.Attributes)
                    {
                        if (_Hart5ChildAttributes.Contains(attributeSpecifier.AttributeName)) // HART 5 device attributes
                        {
                            deviceAttributeSpecifiers.Add(attributeSpecifier);
                        }
                        else
                        {
                            nonDeviceAttributeSpecifiers.Add(attributeSpecifier);
                        }
                    }

                    // With both kinds present the result has three entries in this order: the
                    // SceneBuilder part, the device part, then the unchanged original request. For
                    // example, a request for TypeDefinition and Label gives SceneBuilder with Label, the
                    // device with TypeDefinition, and the original with both.
                    if (nonDeviceAttributeSpecifiers.Count > 0 && deviceAttributeSpecifiers.Count > 0)
                    {
                        var nonDeviceSpecifier = new GetAttributesSpecifier(
                            getAttributesSpecifier.DdItemReferenceIdentifier,
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
                            nonDeviceAttributeSpecifiers,
                            getAttributesSpecifier.Context);
                        getAttributesSpecifiers.Add(nonDeviceSpecifier);

                        var deviceSpecifier = new GetAttributesSpecifier(
                            getAttributesSpecifier.DdItemReferenceIdentifier,
                            getAttributesSpecifier.WorkspaceHandle,
                            deviceAttributeSpecifiers,
                            getAttributesSpecifier.Context);
                        getAttributesSpecifiers.Add(deviceSpecifier);

                        getAttributesSpecifiers.Add(getAttributesSpecifier);
                    }
                    else if (nonDeviceAttributeSpecifiers.Count > 0)
                    {
                        // Every attribute fell into the non-device list on this branch, so passing
                        // the full list sends the same set to SceneBuilder.
                        getAttributesSpecifiers.Add(new GetAttributesSpecifier(
                            getAttributesSpecifier.DdItemReferenceIdentifier,
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
                            getAttributesSpecifier.Attributes,
                            getAttributesSpecifier.Context));
                    }
                    else
                    {
                        // Reached when all attributes are device attributes or the list is empty;
                        // the request goes through unchanged.
                        getAttributesSpecifiers.Add(getAttributesSpecifier);
                    }

                    return getAttributesSpecifiers;
                }
                break;
        }

        // Offline views, automation, other protocols and other workspaces all get the request back
        // as a single unchanged entry.
        getAttributesSpecifiers.Add(getAttributesSpecifier);
        return getAttributesSpecifiers;
    }

    /// <summary>
    /// Combine child redirect get result to parent
    /// </summary>
    /// <param name="getAttributesSpecifier"></param>
    /// <param name="childResult"></param>
    /// <param name="originalResult"></param>
    /// <returns></returns>
    public GetAttributesResult MergeAttributeResults(GetAttributesSpecifier getAttributesSpecifier,
        GetAttributesResult childResult, GetAttributesResult originalResult)
    {
        var attributeResults = new List<AttributeResult>();

        // Output follows the order of the requested attributes. For each one, matching child
        // results come before matching original results, so a name found in both appears twice.
        // Results for names that were not requested are dropped.
        foreach (var attributeSpecifier in getAttributesSpecifier.Attributes)
        {
            using (var attributeResultEnumerator = childResult.AttributeResults.GetEnumerator())
            {
                while (attributeResultEnumerator.MoveNext())
                {
                    var item = attributeResultEnumerator.Current;
                    {
                        if (attributeSpecifier.AttributeName == item.AttributeName)
                        {
                            attributeResults.Add(item);
                        }
                    }
                }
            }

            using (var attributeResultEnumerator = originalResult.AttributeResults.GetEnumerator())
            {
                while (attributeResultEnumerator.MoveNext())
                {
                    var item = attributeResultEnumerator.Current;
                    {
                        if (attributeSpecifier.AttributeName == item.AttributeName)
                        {
                            attributeResults.Add(item);
                        }
                    }
                }
            }
        }

        // The combined status is taken from the child result only; the original result's status is
        // not considered.
        return new GetAttributesResult(childResult.Status, attributeResults);
    }

    #endregion

    #region Set Subscription Redirection

    /// <summary>
    /// Redirect RegisterSinglePublish
    /// </summary>
    /// <param name="subscribeAttributeSpecifier"></param>
    /// <returns></returns>
    public SubscribeAttributeSpecifier ResolveSubscribeAttributeSpecifier(SubscribeAttributeSpecifier subscribeAttributeSpecifier)
    {
        switch (_isToOnlineView)
        {
            // A null specifier skips redirection and is returned as null.
            case true when subscribeAttributeSpecifier != null:
                // Redirection applies only when all three hold: not automation, a HART protocol,
                // and the device workspace. Otherwise the specifier is returned as given.
                if (!_isAutomation && _protocol is IHartProtocol &&
                    subscribeAttributeSpecifier.WorkspaceHandle.WorkspaceId == WorkspaceIdentifier.WorkspaceId.Device) // If Online view, and is Hart, remote Non-device attributes to maintain service action
                {
                    // Only non-device attributes get a new specifier aimed at SceneBuilder; the
                    // id, interval, callback, state and context carry over unchanged.
                    if (!_Hart5ChildAttributes.Contains(subscribeAttributeSpecifier.Attribute))
                    {
                        // Non-device attributes are redirected, HART 5 device attributes stay with original identifier
                        return new SubscribeAttributeSpecifier(
                            subscribeAttributeSpecifier.Id,
                            (DdItemReferenceIdentifier)subscribeAttributeSpecifier.ReferenceIdentifier,
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
                            subscribeAttributeSpecifier.Attribute,
                            subscribeAttributeSpecifier.Interval,
                            subscribeAttributeSpecifier.PublishCallback,
                            subscribeAttributeSpecifier.PublishState,
                            subscribeAttributeSpecifier.Context);
                    }
                }
                break;
        }

        return subscribeAttributeSpecifier;
    }

    #endregion

    #region Set Subscription Redirection

    /// <summary>
    /// Redirect Subscribe for any changes to a descendant of the selected Item
    /// </summary>
    /// <param name="subscribeCollectionChangeSpecifier"></param>
    /// <returns></returns>
    public SubscribeCollectionChangeSpecifier ResolveSubscribeCollectionChangeSpecifier(
        SubscribeCollectionChangeSpecifier subscribeCollectionChangeSpecifier)
    {
        switch (_isToOnlineView)
        {
            case true when subscribeCollectionChangeSpecifier != null:
                if (!_isAutomation && _protocol is IHartProtocol &&
                    subscribeCollectionChangeSpecifier.WorkspaceHandle.WorkspaceId == WorkspaceIdentifier.WorkspaceId.Device) // If Online view, and is Hart, remote Non-device attributes to maintain service action
                {
                    // The cast requires a DdItemReferenceIdentifier; any other identifier type
                    // throws InvalidCastException here.
                    var referenceIdentifier = (DdItemReferenceIdentifier)subscribeCollectionChangeSpecifier.ReferenceIdentifier;
                    // Parents other than Menu or VarList have their collection changes watched in
                    // SceneBuilder instead of on the device.
                    if (!_Hart5SubscribeValidParents.Contains(referenceIdentifier.ResolvedItemType))
                    {
                        return new SubscribeCollectionChangeSpecifier(
                            subscribeCollectionChangeSpecifier.Id,
                            referenceIdentifier,
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
                            subscribeCollectionChangeSpecifier.AttributeKeyword,
                            subscribeCollectionChangeSpecifier.Interval,
                            subscribeCollectionChangeSpecifier.PublishCallback,
                            subscribeCollectionChangeSpecifier.PublishState,
                            subscribeCollectionChangeSpecifier.Context);
                    }
                }
                break;
        }

        return subscribeCollectionChangeSpecifier;
    }

    #endregion

    #region Get Children Redirection

    /// <summary>
    /// Get Children Redirection for service action members
    /// </summary>
    /// <param name="getChildrenSpecifier"></param>
    /// <returns></returns>
    public GetChildrenSpecifier ResolveGetChildrenSpecifier(GetChildrenSpecifier getChildrenSpecifier)
    {
        switch (_isToOnlineView)
        {
            case true when getChildrenSpecifier != null:
                if (!_isAutomation && _protocol is IHartProtocol &&
                    getChildrenSpecifier.WorkspaceHandle.WorkspaceId == WorkspaceIdentifier.WorkspaceId.Device) // If Online view, and is Hart, remote Non-device attributes to maintain service action
                {
                    // Children of Menu and VarList items are read from the device; for every other
                    // item type they come from SceneBuilder, with the same identifier and context.
                    if (!_Hart5SubscribeValidParents.Contains(getChildrenSpecifier.DdItemReferenceIdentifier.ResolvedItemType))
                    {
                        return new GetChildrenSpecifier(
                            getChildrenSpecifier.DdItemReferenceIdentifier,
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceIdentifier.WorkspaceId.Edit),
                            getChildrenSpecifier.Context);
                    }
                }
                break;
        }

        return getChildrenSpecifier;
    }

    #endregion
}
