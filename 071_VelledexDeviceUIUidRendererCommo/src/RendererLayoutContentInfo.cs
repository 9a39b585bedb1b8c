/*
 * Carries a renderer's layout content, its notification and error callbacks, its layout rule and
 * its behavior as one object passed to the renderer. The constructor rejects null for the content,
 * the sub-window, error and UIP launch callbacks, the layout rule and the behavior. It does not
 * check the parameter change callback or the view. IsReadOnly, View and IsWriteAsOnePopupAllowed
 * have private setters and are fixed at construction. The remaining properties have public
 * setters, so they can be replaced later without the constructor's null checks.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// This implements the IRendererLayoutContentInfo
    /// </summary>
    public class RendererLayoutContentInfo : IRendererLayoutContentInfo, ILayoutContentInfo
    {
        /// <summary>
        /// UidLayoutContent
        /// </summary>
        public IUidContent UidContent { get; set; }

        /// <summary>
        /// ItemErrorCallback
        /// </summary>
        public IItemErrorCallback ItemErrorCallback { get; set; }

        /// <summary>
        /// Subwindow Notification Callback
        /// </summary>
        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }

        /// <summary>
        /// Uip Launch Notification Callback
        /// </summary>
        public IUipLaunchNotificationCallback UipLaunchNotificationCallback { get; set; }

        /// <summary>
        /// Read only flag
        /// </summary>
        public bool IsReadOnly { get; private set; }        

        /// <summary>
        /// View
        /// </summary>
        public ViewDataSource View { get; private set; }

        /// <summary>
        /// Specifies if we allow the Write As One
        /// </summary>
        public bool IsWriteAsOnePopupAllowed { get; private set; }

        /// <summary>
        /// Layout Rule
        /// </summary>
        public ILayoutRule LayoutRule { get; set; }

        /// <summary>
        /// Parameter Change Notification Callback
        /// </summary>
        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        /// <summary>
        /// Renderer Behavior
        /// </summary>
        public IRendererBehavior RendererBehavior { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public RendererLayoutContentInfo(IUidContent uidLayoutContent,            
            bool isReadOnly, 
            ViewDataSource view, 
            bool isWriteAsOnePopupAllowed, 
            ISubWindowLaunchNotificationCallback subwindowLaunchNotificationCallback, 
            IParameterValueChangeNotificationCallback parameterChangeNotificationCallback, 
            IItemErrorCallback itemErrorCallback, 
            IUipLaunchNotificationCallback uipLaunchNotificationCallback, 
            ILayoutRule layoutRule,
            IRendererBehavior rendererBehavior)
        {
            // All argument checks run before any property is assigned, so an invalid argument
            // throws before the object holds any state.
            if (uidLayoutContent == null)
                throw new ArgumentNullException(nameof(uidLayoutContent));

            if (subwindowLaunchNotificationCallback == null)
                throw new ArgumentNullException(nameof(subwindowLaunchNotificationCallback));

            if (itemErrorCallback == null)
                throw new ArgumentNullException(nameof(itemErrorCallback));

            if (uipLaunchNotificationCallback == null)
                throw new ArgumentNullException(nameof(uipLaunchNotificationCallback));

            if (layoutRule == null)
                throw new ArgumentNullException(nameof(layoutRule));

            if (rendererBehavior == null)
                throw new ArgumentNullException(nameof(rendererBehavior));          

            // Assignment order carries no dependency; each property simply takes its matching
            // argument.
            UidContent = uidLayoutContent;
            LayoutRule = layoutRule;
            SubWindowLaunchNotificationCallback = subwindowLaunchNotificationCallback;            
            // This callback is not checked above, so it may be stored as null. Code that invokes
            // ParameterChangeNotificationCallback has to allow for that.
            ParameterChangeNotificationCallback = parameterChangeNotificationCallback;
            UipLaunchNotificationCallback = uipLaunchNotificationCallback;
            ItemErrorCallback = itemErrorCallback;
            // These three values come straight from the constructor arguments and cannot be
            // changed afterwards through this class's setters.
            IsReadOnly = isReadOnly;
            View = view;
            IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;
            // RendererBehavior is checked above but has a public setter, so a later assignment can
            // still set it to null.
            RendererBehavior = rendererBehavior;
        }
    }
}
