/*
 * Bundles a labelled set of actions with the state notification sink and renderer behavior to use
 * when they run, and checks every argument when it is built.
 * IActionNotificationService.BeginInvokeActions takes this bundle as its input. The two derived
 * specifiers in this document always pass false for the blocking flag.
 */
using Velledex.CCS.Client.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public class ClientInvokeActionSpecifier
    {
        public string Label { get; private set; }
        public bool IsBlocking { get; private set; }
        public IEnumerable<IActionBase> Actions { get; private set; }
        public IActionStateNotification ActionStateNotification { get; private set; }
        public IRendererBehavior RendererBehavior { get; private set; }

        /// <summary>
        /// isBlocking defaults to false, so a caller that leaves it out gets a non-blocking
        /// specifier.
        /// </summary>
        public ClientInvokeActionSpecifier(string label, IEnumerable<IActionBase> actions, IActionStateNotification actionStateNotification, IRendererBehavior rendererBehavior, bool isBlocking = false)
        {
            // An empty label is rejected as well as a null one, and both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(label)) throw new ArgumentNullException(nameof(label));
            if (actions == null) throw new ArgumentNullException(nameof(actions));
            if (actionStateNotification == null) throw new ArgumentNullException(nameof(actionStateNotification));
            if (rendererBehavior == null) throw new ArgumentNullException(nameof(rendererBehavior));

            Label = label;
            Actions = actions;
            ActionStateNotification = actionStateNotification;
            IsBlocking = isBlocking;
            RendererBehavior = rendererBehavior;
        }
    }
}
