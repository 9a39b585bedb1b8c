/*
 * Builds the browse paths used to edit a view node's parameters. For each reference identifier, an
 * asynchronous ancestor query returns a chain of references. Each chain is turned into a relative
 * path, using handlers keyed by the item type of the previous reference. That path is then
 * prefixed with the node's set, container, node name and action. Set names are matched against
 * three fixed names first, then against names added through RegisterSet, whose list is shared and
 * guarded by a lock.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System;
using System.Linq;

public class ParameterBrowsePathBuilder : IParameterBrowsePathBuilder

{
    private readonly ILogger _logger;
    /// <summary>
    /// Maps each item type to the handler that builds the fragment following an item of that type.
    /// </summary>
    private Dictionary<Type, IReferenceNodeTypes> _supportedTypesForBrowsePath;
    private readonly List<string> _dataAccessbleParents = new List<string>();

    public ParameterBrowsePathBuilder(IEnumerable<IReferenceNodeTypes> supportedTypes, ILogger logger)
    {
        _logger = logger;
        _supportedTypesForBrowsePath = new Dictionary<Type, IReferenceNodeTypes>();

        // Add throws if two handlers claim the same item type, so construction fails on
        // overlapping registrations.
        foreach (var type in supportedTypes)
        foreach (var supportedType in type.GetSupportedTypes())
            _supportedTypesForBrowsePath.Add(supportedType, type);
    }


    public List<string> GetEditBrowsePaths(IViewNode viewNode, IConfigurationManager configurationManager,
        Velledex.CCS.Common.Contexts.CallContext callContext,
        IEnumerable<Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier> refIds)
    {
        // The callback passed here is empty, because EndGetEditBrowsePaths blocks and returns the
        // result itself.
        var ar = BeginGetEditBrowsePaths(viewNode, configurationManager, callContext, refIds,
            result =>
            {
                // Do Nothing
            }, null);

        return EndGetEditBrowsePaths(ar);
    }


    public IAsyncResult BeginGetEditBrowsePaths(IViewNode viewNode, IConfigurationManager configurationManager,
        Velledex.CCS.Common.Contexts.CallContext callContext,
        IEnumerable<Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier> refIds, AsyncCallback ac,
        object state)
    {
        var result = new AsyncResult<List<string>>(ac, state);
        // Materialises the refIds once, so the query works on a fixed list.
        var query = new AncestorQuery(refIds.ToList(), callContext, configurationManager, _logger);


        // The query and the pending result travel through the async state tuple and are unpacked
        // again in the callback.
        query.BeginGetAncestors(ar =>
        {
            var callbackState = (Tuple<AncestorQuery, AsyncResult<List<string>>>)ar.AsyncState;
            var paths = new List<string>();
            Exception exception = null;

            try
            {
            // Results are processed in order, and the first unsuccessful status stops the loop.
            // Paths built before it are discarded, so the caller gets either every path or an
            // exception.
            foreach (var parameterAncestorResult in callbackState.Item1.EndGetAncestors(ar))
                if (parameterAncestorResult.Status.IsSuccessful)
                {
                    var relativeBrowsePath = BuildRelativeBrowsePath(parameterAncestorResult.References);
                    var path = ProcessBrowsePath(viewNode, "Edit", relativeBrowsePath);

                    paths.Add(path);
                }
                else
                {
                    exception = new Velledex.CCS.Common.Status.StatusException(parameterAncestorResult.Status,
                        $"Bad status attempting to GetParameterAncestors: for Node {viewNode.BrowsePath}, with status {parameterAncestorResult.Status}");
                    paths.Clear();
                    break;
                }
            }
            catch (Exception e)
            {
                exception = e;
                paths.Clear();
            }

            // Completion always happens on the callback path; any exception thrown while building
            // is passed to the result instead of escaping the callback.
            callbackState.Item2.SetAsCompleted(paths, exception, false);
        }, new Tuple<AncestorQuery, AsyncResult<List<string>>>(query, result));

        return result;
    }



    public List<string> EndGetEditBrowsePaths(IAsyncResult ar)
    {
        return ((AsyncResult<List<string>>)ar).EndInvoke();
    }

    /// <summary>
    /// Example: the chain [BlockReference B1, ParameterReference P, X] gives
    /// "/Blocks/B1/ParameterSet/P/" followed by P's handler fragment for X. An empty chain throws
    /// at the first index. A chain starting with a block must have a ParameterReference second.
    /// </summary>
    public string BuildRelativeBrowsePath(IEnumerable<Reference> ancestorReferences)
    {
        var browsePath = string.Empty;
        var ancestors = ancestorReferences as IList<Reference> ?? ancestorReferences.ToList();
        var firstReference = ancestors[0];
        ParameterReference parameterReference;
        int startIndex;
        var blockReference = firstReference as BlockReference;
        if (blockReference != null)
        {
            parameterReference = (ParameterReference)ancestors[1];
            startIndex = 2;
            browsePath = "/Blocks/" + blockReference.BlockName + "/ParameterSet";
        }
        else
        {
            parameterReference = (ParameterReference)firstReference;
            startIndex = 1;
        }

        browsePath = browsePath + "/" + parameterReference.ParameterName;
        Reference previousReference = parameterReference;

        // AttributeKeywordReference entries add no fragment and do not become the previous
        // reference. A DdItem type without a registered handler throws KeyNotFoundException.
        for (var i = startIndex; i < ancestors.Count; ++i)
            if (ancestors[i].GetType() != typeof(AttributeKeywordReference))
            {
                var type = previousReference.DdItem.GetType();
                var supportedType = _supportedTypesForBrowsePath[type];

                browsePath = browsePath + "/" + supportedType.BuildBrowsePathFragment(ancestors[i]);
                previousReference = ancestors[i];
            }

        return browsePath;
    }

    /// <summary>
    /// Example: set DeviceSet, container C, node N and relative path "/P" give
    /// "/Objects/DeviceSet/C/N/Edit/ParameterSet/P". A block path already carries its own
    /// ParameterSet segment.
    /// </summary>
    private string ProcessBrowsePath(IViewNode node, string action, string browsePath)
    {
        var set = GetSetForNode(node);
        var containerName = node.AccessControlNode.BrowseName;
        var nodeName = node.BrowseName;

        var path = "/Objects";
        path = $"{path}/{set}";
        path = $"{path}/{containerName}";
        path = $"{path}/{nodeName}";
        path = $"{path}/{action}";

        if (browsePath.Contains("Blocks"))
            path = path + browsePath;
        else
            path = path + "/ParameterSet" + browsePath;

        return path;
    }

    public void RegisterSet(string setToRegister)
    {
        // The lock matches the one in GetSetForNode, so registration can run alongside path
        // building.
        lock (_dataAccessbleParents)
        {
            _dataAccessbleParents.Add(setToRegister);
        }
    }

    /// <summary>
    /// The three fixed sets are checked first. Registered names are then checked in registration
    /// order, and the first one appearing as a whole "/name/" segment wins. An unmatched path
    /// throws, which fails the whole edit-path request.
    /// </summary>
    private string GetSetForNode(INode node)
    {
        var path = node.BrowsePath;
        string foundSetName;
        bool deviceSetFound;

        if(path.Contains("/DeviceSet/"))
        {
            foundSetName = "DeviceSet";
        } 
        else if (path.Contains("/TemplateSet/"))
        {
            foundSetName = "TemplateSet";
        }
        else if (path.Contains("/HistoricSet/"))
        {
            foundSetName = "HistoricSet";
        }
        else
        {
            foundSetName = null;
            deviceSetFound = false;

            lock (_dataAccessbleParents)
            {
                foreach (var dataAccessableParent in _dataAccessbleParents)
                {
                    if (path.Contains("/" + dataAccessableParent + "/"))
                    {
                        foundSetName = dataAccessableParent;
                        deviceSetFound = true;
                        break;
                    }
                }
            }

            if(!deviceSetFound)
            {
                throw new Exception("Unknown Set found building BrowsePath.  Path: " + path);
            }
        }

        return foundSetName;
    }
}
