/*
 * Turns UID layout items supplied by an IUidItemListProvider into navigation item view models for
 * a device screen menu. Each public builder asks the provider for items, skips some UID types or
 * treats them specially, and reads the label and node id from each item. Two of the builders also
 * read help text, and one also reads visibility. Each item is passed in a
 * NavigationItemVmCreationSpecifier to the injected factory, and any null view model is dropped.
 * Every item's path is the caller's NavigationItemPath plus its label and a backslash. Apart from
 * a null specifier in two builders, failures are logged under the DeviceScreen category and not
 * rethrown; the builders differ in returning null, an empty list or a partial list.
 */
namespace Velledex.DeviceScreens.ViewModel.Navigation.ListBuilders
{
    using Common.Interfaces;

    using Specifiers;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Builds a list of NavigationMenuItemViewModel from a Layout
    /// </summary>
    public class NavigationMenuItemListBuilder : INavigationMenuItemListBuilder
    {
        #region Fields
        /// <summary>
        /// Supplies the UID items for every builder method; GetUidItemList,
        /// GetUidItemListFromLayout and GetUidItemListFromLayoutAsync are each used by one method.
        /// </summary>
        private readonly IUidItemListProvider uidItemListProvider;
        /// <summary>
        /// Creates one view model per UID item and also travels inside each
        /// NavigationItemVmCreationSpecifier; in the layout-content builder it is called from
        /// several thread-pool tasks at once.
        /// </summary>
        private readonly INavigationItemViewModelFactory navigationItemViewModelFactory;
        /// <summary>
        /// Receives every caught exception as an Error entry in the DeviceScreen category,
        /// including those raised inside the per-item tasks.
        /// </summary>
        private readonly ILogger logger;
        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationMenuItemListBuilder"/> class.
        /// </summary>
        /// <param name="uidItemListProvider">The provider for dynamic screens.</param>
        /// <param name="navigationItemViewModelFactory">The view model factory</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">uidItemListProvider</exception>
        public NavigationMenuItemListBuilder(IUidItemListProvider uidItemListProvider, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger)
        {
            // Each dependency is required because the fields are used later without further null
            // checks, so a missing one is rejected here with its parameter name.
            if (uidItemListProvider == null)
            {
                throw new ArgumentNullException("uidItemListProvider");
            }
            if (navigationItemViewModelFactory == null)
            {
                throw new ArgumentNullException("navigationItemViewModelFactory");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            this.navigationItemViewModelFactory = navigationItemViewModelFactory;
            this.uidItemListProvider = uidItemListProvider;
            this.logger = logger;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the UID item list provider.
        /// </summary>
        /// <value>
        /// The UID item list provider.
        /// </value>
        protected IUidItemListProvider UidItemListProvider { get { return this.uidItemListProvider; } }

        /// <summary>
        /// Gets the navigation item view model factory.
        /// </summary>
        /// <value>
        /// The navigation item view model factory.
        /// </value>
        protected INavigationItemViewModelFactory NavigationItemViewModelFactory { get { return this.navigationItemViewModelFactory; } }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        protected ILogger Logger { get { return this.logger; } }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a list of NavigationMenu from uid.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">specifier</exception>
        public async virtual Task<List<INavigationItemViewModel>> GetNavigationItemListFromUidAsync(IGetNavigationItemListFromUidSpecifier specifier)
        {
            List<INavigationItemViewModel> navigationItemViewModels;
            try
            {
                // The null check sits inside the try, so a null specifier is caught, logged and
                // turned into a null result instead of an ArgumentNullException reaching the
                // caller.
                if (specifier == null)
                {
                    throw new ArgumentNullException("specifier");
                }

                navigationItemViewModels = new List<INavigationItemViewModel>();

                var uidBaseList = new List<IUidBase>();
                // The uid, menu source type and layout format come straight from the specifier; a
                // null reply from the provider makes the method return null rather than an empty
                // list.
                var uidItemList = this.uidItemListProvider.GetUidItemList(specifier.Uid, specifier.MenuSourceType, specifier.LayoutFormat);

                if (uidItemList != null)
                {
                    uidBaseList.AddRange(uidItemList);
                    // The as cast yields null when the list is empty or its first item is not a
                    // content-bearing layout, which keeps the touch branch below from running.
                    var firstUidLayout = uidBaseList.FirstOrDefault() as IUidLayout<IUidLayoutContent>;
                    // For touch layouts, the first item's own content replaces the whole provider
                    // list. For example, one layout whose content holds three items, two read
                    // successfully, leaves those two. If reading the content or its items fails,
                    // the original provider list is kept.
                    if (specifier.LayoutFormat == LayoutFormat.TouchUid && firstUidLayout != null)
                    {
                        var uidLayoutContentResult = await this.GetUidContent(firstUidLayout);
                        if (uidLayoutContentResult.Status.IsSuccessful)
                        {
                            var result = uidLayoutContentResult.Data.GetItems();
                            if (result.Status.IsSuccessful)
                            {
                                // Failed item results are dropped silently; only the data of
                                // successful results is kept.
                                var uidItems = result.ItemsList.Where(p => p.Status.IsSuccessful).Select(p => p.Data).ToList();
                                uidBaseList = uidItems;
                            }
                        }
                    }

                    if (uidBaseList != null)
                    {
                        foreach (var uidItem in uidBaseList)
                        {
                            // Both casts in this loop are unchecked, so an item that is not an
                            // IUidLayoutSummary or IUidLayout throws InvalidCastException, which
                            // the outer catch turns into a null result for the whole list.
                            var uidLayout = (IUidLayoutSummary)uidItem;
                            var label = string.Empty;
                            // Only these seven UID types get a label; any other item, or a failed
                            // label read, keeps the empty string.
                            if ((uidItem is IUidGroup |
                                 uidItem is IUidMenu |
                                 uidItem is IUidPage |
                                 uidItem is IUidDialog |
                                 uidItem is IUidEditDisplay |
                                 uidItem is IUidTable |
                                 uidItem is IUidWindow))
                            {
                                label = string.Empty;
                                var uidResult = uidLayout.GetLabel();
                                if (uidResult.Status.IsSuccessful)
                                {
                                    label = uidResult.Data;
                                }
                                else
                                {
                                    label = string.Empty;
                                }
                            }

                            // Each item's path extends the parent's with its label and a trailing
                            // backslash, e.g. parent path Main\ and label Setup give Main\Setup\;
                            // an empty label adds only the backslash.
                            var navigationItemPath = specifier.NavigationItemPath + label + "\\";

                            var nodeId = uidLayout.GetNodeId();
                            LayoutFormat layoutFormat;
                            // Tables reached through a touch layout are built with the text
                            // format; every other item inherits the specifier's format.
                            if (specifier.LayoutFormat == LayoutFormat.TouchUid && uidItem is IUidTable)
                            {
                                layoutFormat = LayoutFormat.TextUid;
                            }
                            else
                            {

                                layoutFormat = specifier.LayoutFormat;
                            }

                            var navigationItemUidLayout = (IUidLayout)uidItem;
                            // Help text is always empty in this builder, unlike the two
                            // content-based builders.
                            var specifierVM = new NavigationItemVmCreationSpecifier(label, navigationItemPath, layoutFormat, navigationItemUidLayout, this.navigationItemViewModelFactory, specifier.ErrorHandler, specifier.Messenger, specifier.RootMenuLabel, specifier.RootMenu, specifier.SaveCancelServices, specifier.NodeModelHandler, string.Empty, nodeId);
                            var navigationItemVM = this.navigationItemViewModelFactory.CreateViewModel(specifierVM);
                            // The factory may return null for an item, and such items are skipped
                            // so the list holds only real view models.
                            if (navigationItemVM != null)
                            {
                                navigationItemViewModels.Add(navigationItemVM);
                            }
                        }
                    }
                    else
                    {
                        navigationItemViewModels = null;
                    }
                }
                else
                {
                    navigationItemViewModels = null;
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An exception occurred while buliding the Navigation Item ViewModel list", new List<string> { "DeviceScreen" }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.logger.Log(logEntry);
                navigationItemViewModels = null;
            }
            // Task.FromResult merely wraps the list, so the caller gets null on any failure and
            // otherwise a list that may be empty.
            return await Task.FromResult(navigationItemViewModels);
        }

        /// <summary>
        /// Gets a list of NavigationMenu from uid content.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">specifier</exception>
        public virtual Task<List<INavigationItemViewModel>> GetNavigationItemListFromUidContent(IGetNavigationItemListFromUidContentSpecifier specifier)
        {
            // Unlike the uid-based builder, this null check is outside the try, so a null
            // specifier does throw to the caller.
            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }

            var navigationItemViewModels = new List<INavigationItemViewModel>();
            try
            {
                // The provider call is not awaited, so the whole loop runs before the returned
                // task, already completed, is handed back.
                foreach (var uidItem in this.uidItemListProvider.GetUidItemListFromLayout(specifier.UidBase, specifier.MenuSourceType))
                {
                    // Items that are not layouts, and groups, edit displays and pages, never
                    // become navigation items here.
                    if (!(uidItem is IUidLayout) ||
                        uidItem is IUidGroup ||
                        uidItem is IUidEditDisplay ||
                        uidItem is IUidPage)
                    {
                        continue;
                    }

                    var uidLayout = (IUidLayoutSummary)uidItem;
                    var label = string.Empty;
                    // A failed label or help read falls back to an empty string instead of
                    // skipping the item.
                    var labelResult = uidLayout.GetLabel();
                    if (labelResult.Status.IsSuccessful)
                    {
                        label = labelResult.Data;
                    }

                    var help = string.Empty;
                    var helpResult = uidLayout.GetHelp();
                    if (helpResult.Status.IsSuccessful)
                    {
                        help = helpResult.Data;
                    }

                    var nodeId = uidLayout.GetNodeId();
                    var navigationItemPath = specifier.NavigationItemPath + label + "\\";
                    var navigationItemUidLayout = (IUidLayout)uidItem;
                    // The specifier's own layout format is used for every item, with no table
                    // override as in the uid-based builder.
                    var specifierVM = new NavigationItemVmCreationSpecifier(label, navigationItemPath, specifier.LayoutFormat, navigationItemUidLayout, this.navigationItemViewModelFactory, specifier.ErrorHandler, specifier.Messenger, specifier.RootMenuLabel, specifier.RootMenu, specifier.SaveCancelServices, specifier.NodeModelHandler, help, nodeId);
                    var navigationItemVM = this.navigationItemViewModelFactory.CreateViewModel(specifierVM);
                    if (navigationItemVM != null)
                    {
                        navigationItemViewModels.Add(navigationItemVM);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so the returned list holds only the items built
                // before it; the result is never null.
                var logEntry = new LogEntry("An exception occurred while buliding the Navigation Item ViewModel list", new List<string> { "DeviceScreen" }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.logger.Log(logEntry);
            }
            return Task.FromResult(navigationItemViewModels);
        }

        /// <summary>
        /// Gets a list of NavigationMenu from layout content.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">specifier</exception>
        public async virtual Task<List<INavigationItemViewModel>> GetNavigationItemListFromLayoutContent(IGetNavigationItemListFromLayoutContentSpecifier specifier)
        {
            // A null specifier throws before any work, as in the uid-content builder.
            if (specifier == null)
            {
                throw new ArgumentNullException("specifier");
            }

            List<INavigationItemViewModel> navigationItemViewModels = new List<INavigationItemViewModel>();
            try
            {
                // If the provider throws or returns null, the loop below fails inside the try and
                // the method returns an empty list.
                var uidItemList = await this.UidItemListProvider.GetUidItemListFromLayoutAsync(specifier.UidLayoutContent, specifier.MenuSourceType);
                var resultList = new List<Task<INavigationItemViewModel>>();
                foreach (var uidLayout in uidItemList)
                {
                    var navigationItemUidLayout = uidLayout as IUidLayout;
                    // Besides the types skipped by the uid-content builder, charts, grids and
                    // graphs are excluded here as well.
                    if (navigationItemUidLayout == null ||
                        uidLayout is IUidGroup ||
                        uidLayout is IUidEditDisplay ||
                        uidLayout is IUidPage ||
                        uidLayout is IUidChart ||
                        uidLayout is IUidGrid ||
                        uidLayout is IUidGraph)
                    {
                        continue;
                    }

                    // Each item is built on the thread pool, so the factory, logger and specifier
                    // members are used from several threads at once. The foreach variable is fresh
                    // on each iteration, so each task captures its own item.
                    var navigationItemVM = Task.Run(() =>
                    {
                        INavigationItemViewModel navigationItemViewModel = null;
                        // Each task catches its own failures and returns null, so one bad item is
                        // logged and dropped without faulting Task.WhenAll or losing the others.
                        try
                        {
                            var uidLayoutSummary = (IUidLayoutSummary)uidLayout;
                            var labelResult = uidLayoutSummary.GetLabel();
                            string label;
                            if (labelResult.Status.IsSuccessful)
                            {
                                label = labelResult.Data;
                            }
                            else
                            {
                                label = string.Empty;
                            }
                            var helpResult = uidLayoutSummary.GetHelp();
                            string help;
                            if (helpResult.Status.IsSuccessful)
                            {
                                help = helpResult.Data;
                            }
                            else
                            {
                                help = string.Empty;
                            }
                            var nodeId = uidLayoutSummary.GetNodeId();
                            // Visibility defaults to true, so an item whose visibility cannot be
                            // read is still shown; only a successful read of false hides it.
                            var visibilityResult = uidLayoutSummary.GetVisibility();
                            var visibility = true;
                            if (visibilityResult.Status.IsSuccessful)
                            {
                                visibility = visibilityResult.Data;
                            }

                            // A hidden item leaves the view model null, and it is filtered out
                            // after all tasks finish.
                            if (visibility == true)
                            {
                                var navigationItemPath = specifier.NavigationItemPath + label + "\\";
                                var specifierVM = new NavigationItemVmCreationSpecifier(label, navigationItemPath, specifier.LayoutFormat, navigationItemUidLayout, this.navigationItemViewModelFactory, specifier.ErrorHandler, specifier.Messenger, specifier.RootMenuLabel, specifier.RootMenu, specifier.SaveCancelServices, specifier.NodeModelHandler, help, nodeId);
                                navigationItemViewModel = this.navigationItemViewModelFactory.CreateViewModel(specifierVM);
                            }
                        }
                        catch (Exception ex)
                        {
                            var logEntry = new LogEntry("An exception occurred while creating NavigationItemViewModel list.", new List<string> { "DeviceScreen" }, System.Diagnostics.TraceEventType.Error);
                            logEntry.ExtendedProperties.Add("Exception", ex);
                            Logger.Log(logEntry);
                        }
                        return navigationItemViewModel;
                    });

                    resultList.Add(navigationItemVM);
                }

                // Task.WhenAll keeps the input order, so the menu order matches the provider's
                // order whichever task finishes first. ConfigureAwait(false) lets the rest of the
                // method run off the captured context.
                var navigationItemViewModelsArray = await Task.WhenAll<INavigationItemViewModel>(resultList).ConfigureAwait(continueOnCapturedContext: false);
                foreach (var navigationItemVM in navigationItemViewModelsArray)
                {
                    // Null entries come from hidden items, factory nulls and per-item failures.
                    if (navigationItemVM != null)
                    {
                        navigationItemViewModels.Add(navigationItemVM);
                    }
                }
            }
            catch (Exception ex)
            {
                // Items are added only after every task has completed, so an exception caught here
                // yields an empty list rather than a partial one.
                var logEntry = new LogEntry("An exception occurred while buliding the Navigation Item ViewModel list", new List<string> { "DeviceScreen" }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }
            return navigationItemViewModels;
        }

        /// <summary>
        /// Gets the UID content.
        /// </summary>
        /// <param name="uidLayout">The UID layout.</param>
        /// <returns></returns>
        protected Task<SingleResult<IUidLayoutContent>> GetUidContent(IUidLayout<IUidLayoutContent> uidLayout)
        {
            // GetContent runs synchronously on the caller's thread and its result is wrapped in a
            // completed task, so an exception from it is thrown directly instead of being stored
            // in the task.
            return Task.FromResult(uidLayout.GetContent());
        }
        #endregion
    }
}
