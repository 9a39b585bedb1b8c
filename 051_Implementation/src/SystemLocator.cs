/*
 * Keeps one action manager per system identifier, created on first request from the injected
 * provider, and finds the cached manager running a given action. Both lookups hold the same lock
 * over the shared dictionary, so creation and search never overlap.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class SystemLocator : IActionManagerResolver
{
    private readonly IActionManagerProvider actionManagerProvider;
    private readonly object syncRoot = new object();
    /// <summary>
    /// Only ResolveForNode adds entries and nothing removes them, so managers live as long as this
    /// locator.
    /// </summary>
    private readonly IDictionary<SystemId, IActionManager> actionManagers = new Dictionary<SystemId, IActionManager>();

    public SystemLocator(IActionManagerProvider provider)
    {
        this.actionManagerProvider = provider;
    }

    public IActionManager ResolveForNode(IAccessControlNode node)
    {
        IActionManager manager;

        // A null node yields null without taking the lock.
        if(node != null)
        {
            var systemId = node.SystemId;
            var lockObject = this.syncRoot;
            var lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);
                // Check and Add share one lock; otherwise two threads could both miss and the
                // second Add would throw on the duplicate key.
                if(this.actionManagers.ContainsKey(node.SystemId))
                {
                    manager = this.actionManagers[systemId];
                }
                else
                {
                    manager = this.actionManagerProvider.GetActionManager();

                    this.actionManagers.Add(systemId, manager);
                }
            }
            finally
            {
                if(lockTaken)
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        else
        {
            manager = null;
        }

        return manager;
    }

    public IActionManager ResolveForINode(INode node)
    {
        // A node that is not an IConfigurationNode throws InvalidCastException here.
        IAccessControlNode accessControlNode = ((IConfigurationNode)node).AccessControlNode;

        return this.ResolveForNode(accessControlNode);
    }

    public IActionManager ResolveForAction(ActionId actionId)
    {
        IActionManager manager;

        var lockObject = this.syncRoot;
        var lockTaken = false;
        try
        {
            Monitor.Enter(lockObject, ref lockTaken);
            // First throws InvalidOperationException when no cached manager reports the action
            // running; if several do, the first in dictionary order wins.
            var entry = this.actionManagers.First((x) => x.Value.IsActionRunning(actionId));

            manager = entry.Value;
        }
        finally
        {
            if(lockTaken)
            {
                Monitor.Exit(lockObject);
            }
        }

        return manager;
    }
}
