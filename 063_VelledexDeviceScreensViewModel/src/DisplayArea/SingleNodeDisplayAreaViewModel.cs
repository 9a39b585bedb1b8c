/*
 * Shows the content of one device node in the display area. UpdateContentAsync updates the
 * top-level menu name through the callback and passes the layout to RefreshRendererAsync. Any
 * exception from either is reported to the error handler, and the default screen view is then
 * shown with Error status. RefreshRendererAsync resolves the node and either reuses a content view
 * cached in UidRendererViewModelCollection under the layout's navigation menu GUID or creates and
 * caches a new one. The chosen view is handed to AssignDeviceRenderer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DisplayArea
{
    /// <summary>
    /// Class that represents display area with device information 
    /// </summary>
    public abstract class SingleNodeDisplayAreaViewModel : DisplayAreaViewModel
    {        
        #region Protected Variables

        /// <summary>
        /// Renderer bootstrapper
        /// </summary>
        protected readonly IRendererBootstrapper RendererBootstrapper;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="errorHandler"></param>
        /// <param name="defaultContentView"></param>
        /// <param name="callback"></param>
        /// <param name="messenger"></param>
        /// <param name="saveCancelServices"></param>
        /// <param name="nodeModelHandler"></param>
        /// <param name="rendererBootstrapper"></param>
        /// <param name="rendererBehavior"></param>
        public SingleNodeDisplayAreaViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IUidScreenContentViewModel defaultContentView, IDisplayAreaCallback callback, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler
            , IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior) : base(logger, errorHandler, defaultContentView, callback, messenger, saveCancelServices, nodeModelHandler, rendererBehavior)
        {
            // The bootstrapper is checked here because the renderability check and every new
            // content view depend on it.
            if (rendererBootstrapper == null)
            {                
                throw new ArgumentNullException(nameof(rendererBootstrapper));
            }

            RendererBootstrapper = rendererBootstrapper;
            RendererBehavior = rendererBehavior;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asynchronous implementation of content updation
        /// </summary>
        /// <param name="rendererLayout"></param>
        /// <returns></returns>
        public override async Task UpdateContentAsync(IRendererLayout rendererLayout)
        {
            if (rendererLayout == null)
            {
                throw new ArgumentNullException(nameof(rendererLayout));
            }

            try
            {
                // A layout that does not implement IUidRendererLayout throws here, and the catch
                // below turns that into the error screen.
                IUidRendererLayout uidRendererLayout = (IUidRendererLayout)rendererLayout;
                Callback.UpdateTopLevelMenuName(uidRendererLayout.GetRootNavigationMenuLabel(), uidRendererLayout.RootMenuType);

                // Failures raised during the refresh, such as an invalid or unsupported node,
                // reach the catch below instead of propagating.
                await RefreshRendererAsync(uidRendererLayout);
            }
            catch (Exception exception)
            {
                ErrorHandler.HandleError(this.GetType().Name, "UpdateContent", DeviceScreenResource.ErrorOnRefreshRenderer, exception);
                // The status is set before the default view is assigned, so it appears with the
                // error state.
                DefaultScreenView.UpdateDeviceStatus(Interfaces.DeviceScreenStatus.Error);
                await AssignDeviceRenderer(DefaultScreenView).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// RefreshRendererAsync
        /// </summary>
        /// <param name="rendererLayout"></param>
        protected virtual async Task RefreshRendererAsync(IUidRendererLayout rendererLayout)
        {
            IUidBase uidNode;
            if (rendererLayout == null)
            {
                throw new ArgumentException(nameof(rendererLayout));
            }
            // For an unimplemented view no node is fetched, which sends the method into the
            // UnImplemented branch below.
            if (rendererLayout.IsUnimplementedView)
            {
                uidNode = null;
            }
            else
            {
                uidNode = rendererLayout.GetUidNode();
            }

            // This GUID is the cache key, so layouts that share a navigation menu GUID share one
            // content view.
            Guid orphanId = rendererLayout.NavigationMenuGuid;
            IUidScreenContentViewModel orphanView = null;

            object userState = rendererLayout;

            // A view is looked up only when the selected layout is a NavigationItemViewModel;
            // otherwise it stays null.
            switch (userState)
            {
                case NavigationItemViewModel navigationItemViewModel:
                    // A GUID with no cached entry yields null, so a fresh view is built later.
                    // Layouts of any other type never look up the cache, so they always get a new
                    // view that replaces the cached entry for their GUID.
                    orphanView = this.UidRendererViewModelCollection.TryGetValue(orphanId, out IUidScreenContentViewModel ret)
                       ? ret
                       : null;

                    break;
            }

            // A null node is acceptable only for an unimplemented view; in every other case it is
            // treated as invalid data.
            if (uidNode == null)
            {
                if (rendererLayout.IsUnimplementedView)
                {
                    // The status is updated first so the default view shows the UnImplemented
                    // state once it is assigned.
                    this.DefaultScreenView.UpdateDeviceStatus(Interfaces.DeviceScreenStatus.UnImplemented);

                    await AssignDeviceRenderer(this.DefaultScreenView).ConfigureAwait(false);
                }
                else
                {
                    // This check keeps the screens from disappearing.
                    throw new InvalidDataException("node is not Valid!");
                }
            }
            else if (!RendererBootstrapper.IsNodeRenderable(uidNode).Result)
            {
                // The node is fetched again to put its runtime type into the exception message.
                string type = rendererLayout.GetUidNode().GetType()?.ToString();
                throw new InvalidDataException("Selected node is not supported. The type is " + type);
            }
            else
            {
                // The view found by menu GUID is assigned only after the node has passed the null
                // and renderability checks; a node shown for the first time gets its content view,
                // which bootstraps the renderer on the node.
                if (orphanView == null)
                {
                    // The false and null arguments are passed unchanged to the new content view's
                    // constructor.
                    orphanView = new UidBaseScreenContentViewModel(uidNode, rendererLayout.GetMenuLayoutFormat(), RendererBootstrapper, Logger, ErrorHandler,
                        Messenger, SaveCancelServices, NodeModelHandler, RendererBehavior, false, null);
                    // The indexer adds the entry or replaces any existing one for the same GUID.
                    this.UidRendererViewModelCollection[orphanId] = orphanView;
                }
                else
                {
                    // A cached view is refreshed in place rather than rebuilt, so it keeps its
                    // existing state.
                    orphanView.Refresh();
                }

                // Both new and reused views reach the renderer through this same call.
                await AssignDeviceRenderer(orphanView).ConfigureAwait(false);
            }
        }

        #endregion
    }
}
