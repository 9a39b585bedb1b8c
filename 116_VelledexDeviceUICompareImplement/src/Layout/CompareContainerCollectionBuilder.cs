/*
 * Builds the list of compare view models for a comparison, starting from either a content
 * description or a model. BuildCollectionAsync stores the specifier's from-content info and
 * to-view-model info in fields. It then calls one of two BeginPopulateItems overloads, chosen by
 * the specifier's runtime type. Each overload gathers source items, wraps them through the wrapper
 * factory, and turns each wrapper into a view model in ProcessTabContents. The content path also
 * groups runs of page containers under tab controls, while the model path drops containers that
 * populate to nothing. Results are copied into a reused collection and returned inside a result
 * that carries a status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Common.LogEntry;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.Layout
{
    /// <summary>
    /// Holds per-build state in fields, which every build overwrites at its start, so one instance
    /// serves one build at a time.
    /// </summary>
    public class CompareContainerCollectionBuilder : ICompareContainerCollectionBuilder
    {
        /// <summary>
        /// Reused across builds: each BeginPopulateItems clears it at entry and fills it only after
        /// its loop, and the returned sequence is taken from this same collection, so the next
        /// build also clears what an earlier result enumerates.
        /// </summary>
        private readonly ItemCollection<ICompareViewModel> tempItemCollection = new ItemCollection<ICompareViewModel>();
        private readonly ILogger logger;

        private readonly ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification;
        private readonly IUidModelWrapperFactory uidModelWrapperFactory;
        private readonly IContainerCompareViewModelFactory containterCompareViewModelFactory;
        private readonly IParameterCompareViewModelFactory parameterCompareViewModelFactory;
        /// <summary>
        /// Set from the specifier at the start of each build and read by ProcessTabContents,
        /// ProcessTabContainer and ProcessPopupAndPageItems; the last copies its settings into each
        /// container's own content info.
        /// </summary>
        private UidContentInfo compareFromUidContentInfo;
        /// <summary>
        /// The compare-to side for every view model the build creates; when it is null,
        /// ProcessTabContents yields no view models and the build returns an empty successful list.
        /// </summary>
        private ViewModelInfo compareViewModelInfo;
        private IParameterCompareLabelProvider parameterLabelProvider;

        /// <summary>
        /// Every argument except parameterLabelProvider is checked, and a null one throws
        /// ArgumentNullException; parameterLabelProvider is stored as given.
        /// </summary>
        public CompareContainerCollectionBuilder(
            IContainerCompareViewModelFactory containterCompareViewModelFactory,
            IParameterCompareViewModelFactory parameterCompareViewModelFactory,
            IUidModelWrapperFactory uidModelWrapperFactory,
            ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification,
            ILogger logger,
            IParameterCompareLabelProvider parameterLabelProvider)
        {
            if (containterCompareViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(containterCompareViewModelFactory));
            }

            if (parameterCompareViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(parameterCompareViewModelFactory));
            }

            if (uidModelWrapperFactory == null)
            {
                throw new ArgumentNullException(nameof(uidModelWrapperFactory));
            }

            if (compareItemEqualityChangeNotification == null)
            {
                throw new ArgumentNullException(nameof(compareItemEqualityChangeNotification));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.containterCompareViewModelFactory = containterCompareViewModelFactory;
            this.parameterCompareViewModelFactory = parameterCompareViewModelFactory;
            this.uidModelWrapperFactory = uidModelWrapperFactory;
            this.compareItemEqualityChangeNotification = compareItemEqualityChangeNotification;
            this.logger = logger;
            this.parameterLabelProvider = parameterLabelProvider;
        }

        /// <summary>
        /// The specifier is read before the try block, so a null specifier throws to the caller
        /// instead of being logged. Any exception escaping an overload is logged here and turned
        /// into a DeepFailure status with null items, unlike the overloads' own catch blocks, which
        /// keep the Success status type.
        /// </summary>
        public async Task<CompareSingleResult<IEnumerable<ICompareViewModel>>> BuildCollectionAsync(
            CollectionBuilderSpecifier specifier,
            ICompareRendererBehavior compareRendererBehavior)
        {
            compareFromUidContentInfo = null;
            compareViewModelInfo = null;
            CompareSingleResult<IEnumerable<ICompareViewModel>> result = null;
            compareFromUidContentInfo = specifier.CompareFromSpecifierInfo;
            compareViewModelInfo = specifier.CompareToSpecifierInfo;

            try
            {
                // The as-cast gives the argument the static type ModelCollectionBuilderSpecifier,
                // so the compiler binds the more specific overload; without it the base overload
                // would run for model specifiers too.
                if (specifier is ModelCollectionBuilderSpecifier)
                {
                    result = await BeginPopulateItems(specifier as ModelCollectionBuilderSpecifier, compareRendererBehavior).ConfigureAwait(false);
                }
                else
                {
                    result = await BeginPopulateItems(specifier, compareRendererBehavior).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                CompareContainerLogEntry loggerEntry = new CompareContainerLogEntry("An exception occurred while processing ContainerCompareVM BeginPopulateItems", TraceEventType.Error);
                loggerEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(loggerEntry);
                result = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(null, StatusType.DeepFailure, false), null);
            }
            return result;
        }

        private async Task<CompareSingleResult<IEnumerable<ICompareViewModel>>>
            BeginPopulateItems(CollectionBuilderSpecifier collectionBuilderSpecifier, ICompareRendererBehavior compareRendererBehavior)
        {
            var itemCollection = new ItemCollection<ICompareViewModel>();
            CompareSingleResult<IEnumerable<ICompareViewModel>> status = null;

            try
            {
                tempItemCollection.Clear();

                var itemIndex = 0;

                var fromItems = new List<IUidBase>();
                // Source items come from the from-side content; GetDisplayItems returns an empty
                // list for content it does not recognise, which leads to an empty successful
                // result.
                fromItems.AddRange(GetDisplayItems(collectionBuilderSpecifier.CompareFromSpecifierInfo.UidContent));

                var toModelBaseWrapperMap = new Dictionary<uint, IUidBaseWrapper>();

                uint count = 0;

                // The query is lazy and is enumerated once by the loop below, so each wrapper is
                // created and initialized exactly once, keyed 0, 1, 2 and so on in enumeration
                // order.
                var toItems = fromItems
                    .Where(x => (x is IUidParameter || x is IUidLayoutSummary || x is IUidEditDisplay))
                    .Select(x => CreateModelWrapper(x));

                foreach (var toModel in toItems)
                {
                    toModel.Initialize();
                    toModelBaseWrapperMap.Add(count, toModel);
                    count++;
                }

                ICompareViewModel tabControlViewModel = null;
                var tabControlIndex = -1;
                var itemReindex = -1;

                var allCount = toModelBaseWrapperMap.Count;
                // The loop takes and removes one entry per pass, and itemIndex counts the passes,
                // so it runs once per wrapper; wrappers that yield a null view model use up a pass
                // without adding anything.
                while (itemIndex < allCount)
                {
                    var containerModelKeyValuePair = toModelBaseWrapperMap.First();
                    var toModelBaseWrapper = containerModelKeyValuePair.Value;
                    toModelBaseWrapperMap.Remove(containerModelKeyValuePair.Key);

                    var viewModel = await ProcessTabContents(toModelBaseWrapper, compareViewModelInfo, true, compareRendererBehavior).ConfigureAwait(false);
                    var containerViewModel = viewModel as IContainerCompareViewModel;

                    if (containerViewModel != null)
                    {
                        await containerViewModel.PopulateItemsAsync();
                    }

                    if (viewModel != null)
                    {
                        // itemReindex advances only for non-null view models; top-level items keep
                        // this value as their Index, while pages later replace it with their
                        // position in the tab.
                        itemReindex++;
                        viewModel.Index = (uint)itemReindex;

                        if (viewModel is IPageContainerViewModel)
                        {
                            // A page opens a new tab control unless one is still open at
                            // tabControlIndex. Example: the sequence page, page, parameter, page
                            // gives [tab Index 0 holding pages 0 and 1, parameter Index 2, tab
                            // Index 3 holding page 0].
                            if (itemCollection.Count <= 0 || tabControlIndex == -1 || !(itemCollection[tabControlIndex] is ITabControlViewModel))
                            {
                                // The created tab view model must implement ITabControlViewModel,
                                // IContainerCompareViewModel and
                                // ICompareItemEqualityChangeNotification; a failed cast below ends
                                // in the catch block, which returns an empty list.
                                tabControlViewModel = ProcessTabContainer();
                                tabControlViewModel.Index = (uint)itemReindex;
                                tabControlIndex = itemCollection.Count;
                                itemCollection.Add(tabControlViewModel);
                            }
                            else
                            {
                                tabControlViewModel = itemCollection[tabControlIndex];
                            }

                            ((ITabControlViewModel)tabControlViewModel).Pages.Add((IPageContainerViewModel)viewModel);
                            ((IContainerCompareViewModel)tabControlViewModel).ItemList.Add(viewModel);
                            ((IContainerCompareViewModel)viewModel).CompareItemEqualityChangeNotification = (ICompareItemEqualityChangeNotification)tabControlViewModel;

                            // Redirects the page's equality notifications to its tab control, then
                            // renumbers the page by its position among the tab's pages.
                            viewModel.Index = (uint)(((ITabControlViewModel)tabControlViewModel).Pages.Count - 1);
                        }
                        else
                        {
                            // A non-page item closes the open tab: its ItemList is replaced with a
                            // fresh copy of its Pages, and tabControlIndex is reset so the next
                            // page starts a new tab. A tab still open when the loop ends keeps the
                            // ItemList filled by the Add calls above.
                            if (tabControlIndex != -1)
                            {
                                var pageCollection = new ItemCollection<ICompareViewModel>();

                                foreach (var page in ((ITabControlViewModel)itemCollection[tabControlIndex]).Pages.Cast<ICompareViewModel>())
                                {
                                    pageCollection.Add(page);
                                }

                                ((IContainerCompareViewModel)itemCollection[tabControlIndex]).ItemList = pageCollection;
                                tabControlIndex = -1;
                            }

                            itemCollection.Add(viewModel);
                        }
                    }

                    itemIndex++;
                }

                foreach (var item in itemCollection)
                {
                    tempItemCollection.Add(item);
                }

                // Success is reported only after every item has been copied into the shared
                // collection.
                status = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(new object(), StatusType.Success, true), tempItemCollection.AsEnumerable());
            }
            catch (Exception ex)
            {
                var loggerEntry = new CompareContainerLogEntry("An exception occurred while invoking ProcessItemsWithModel(...)", TraceEventType.Error);
                loggerEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(loggerEntry);

                // Failures are logged and reported through the status flag, with whatever
                // tempItemCollection holds.
                status = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(new object(), StatusType.Success, false), tempItemCollection.AsEnumerable());
            }

            return status;
        }

        /// <summary>
        /// Layout content yields its items' Data when GetItems succeeds. Edit-display content
        /// yields the edit list and then the display list, each only when it is non-null and
        /// successful. Any other content, including null, gives an empty list.
        /// </summary>
        private IEnumerable<IUidBase> GetDisplayItems(IUidContent uidContent)
        {
            List<IUidBase> uidList = new List<IUidBase>();

            if (uidContent is IUidLayoutContent)
            {
                var layoutResults = ((IUidLayoutContent)uidContent).GetItems();
                if (layoutResults.Status.IsSuccessful)
                {
                    uidList.AddRange(layoutResults.ItemsList.Select(x => x.Data));
                }
            }
            else if (uidContent is IUidEditDisplayContent)
            {
                var editParamResults = ((IUidEditDisplayContent)uidContent).GetEditParameterList();
                var displayParamResults = ((IUidEditDisplayContent)uidContent).GetDisplayParameterList();

                if (editParamResults != null && editParamResults.Status.IsSuccessful)
                {
                    uidList.AddRange(editParamResults.ItemsList.Select(x => x.Data));
                }
                if (displayParamResults != null && displayParamResults.Status.IsSuccessful)
                {
                    uidList.AddRange(displayParamResults.ItemsList.Select(x => x.Data));
                }
            }
            return uidList.AsEnumerable();
        }

        /// <summary>
        /// Unlike the content overload, the wrappers are not initialized here, a grid layout is
        /// also accepted, pages are not grouped into tabs, and Index values run from 0 without
        /// gaps.
        /// </summary>
        private async Task<CompareSingleResult<IEnumerable<ICompareViewModel>>> 
            BeginPopulateItems(ModelCollectionBuilderSpecifier modelCollectionBuilderSpecifier, ICompareRendererBehavior compareRendererBehavior)
        {
            var itemCollection = new ItemCollection<ICompareViewModel>();
            CompareSingleResult<IEnumerable<ICompareViewModel>> status = null;

            try
            {
                tempItemCollection.Clear();

                var itemIndex = 0;

                var fromModelBase = modelCollectionBuilderSpecifier.CompareFromModel;

                var fromModelBaseWrapper = uidModelWrapperFactory.CreateModelWrapper(fromModelBase);

                var fromItems = new List<IUidBase>();

                // Only a container wrapper supplies child items; any other wrapper leaves
                // fromItems empty, so the result is an empty successful list.
                if (fromModelBaseWrapper is IUidContainerModel)
                {
                    var fromDisplayItems = await ((IUidContainerModel)fromModelBaseWrapper).GetItems().ConfigureAwait(false);

                    fromItems.AddRange(fromDisplayItems);
                }

                var toModelBaseWrapperMap = new Dictionary<uint, IUidBaseWrapper>();

                uint index = 0;

                var toItems = fromItems
                    .Where(x => (x is IUidParameter || x is IUidLayoutSummary || x is IUidLayout<IUidGridContent> || x is IUidEditDisplay))
                    .Select(x => ProcessModelItems(x));

                foreach (var toModel in toItems)
                {
                    toModelBaseWrapperMap.Add(index, toModel);

                    index++;
                }

                var itemReindex = -1;

                var allCount = toModelBaseWrapperMap.Count;
                while (itemIndex < allCount)
                {
                    var containerModelKeyValuePair = toModelBaseWrapperMap.First();
                    var toModelBaseWrapper = containerModelKeyValuePair.Value;
                    toModelBaseWrapperMap.Remove(containerModelKeyValuePair.Key);

                    // isFromModel is false, so pages are built as ordinary containers. The
                    // from-side container is passed on so that parameter view models can refer to
                    // it.
                    var viewModel = await ProcessTabContents(toModelBaseWrapper, compareViewModelInfo, false, compareRendererBehavior, fromModelBaseWrapper as IUidContainerModel).ConfigureAwait(false);
                    var containerViewModel = viewModel as IContainerCompareViewModel;

                    if (containerViewModel != null)
                    {
                        var populateStatus = await containerViewModel.PopulateItemsAsync();

                        // A container whose population succeeds but leaves ItemList empty is
                        // dropped. One whose population fails is kept.
                        if (populateStatus.IsSuccessful && containerViewModel.ItemList.Count == 0)
                        {
                            viewModel = null;
                        }
                    }

                    if (viewModel != null)
                    {
                        itemReindex++;
                        viewModel.Index = (uint)itemReindex;
                        itemCollection.Add(viewModel);
                    }

                    itemIndex++;
                }

                foreach (var item in itemCollection)
                {
                    tempItemCollection.Add(item);
                }

                status = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(new object(), StatusType.Success, true), tempItemCollection.AsEnumerable());
            }
            catch (Exception ex)
            {
                var loggerEntry = new CompareContainerLogEntry("An exception occurred while invoking ProcessItemsWithModel(...)", TraceEventType.Error);
                loggerEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(loggerEntry);

                // As in the other overload, this path reports the failure through the status flag
                // while keeping the Success status type.
                status = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(new object(), StatusType.Success, false), tempItemCollection.AsEnumerable());
            }

            return status;
        }

        /// <summary>
        /// Returns null for a null wrapper, for a null compare-to info, and for a parameter whose
        /// class is dynamic; callers skip null results. Containers get their own content info
        /// through ProcessPopupAndPageItems and use the wrapper factory's label provider.
        /// Parameters use the build-wide content info and the provider given to the constructor.
        /// </summary>
        private async Task<ICompareViewModel> 
            ProcessTabContents(IUidBaseWrapper item, ViewModelInfo compareViewModelInfo, bool isFromModel, ICompareRendererBehavior compareRendererBehavior, IUidContainerModel fromContainerModel = null)
        {
            var tabContainerViewModel = default(ICompareViewModel);

            if (item == null || compareViewModelInfo == null)
            {
                return tabContainerViewModel;
            }

            if (item is IUidContainerModel)
            {
                var uidModelInfo = await ProcessPopupAndPageItems((IUidContainerModel)item, compareFromUidContentInfo).ConfigureAwait(false);

                // Only the content path builds page containers, which requires the container
                // factory to also implement ITabCompareContainerViewModelFactory.
                if (item.Uid is IUidPage && isFromModel)
                {
                    tabContainerViewModel = (ICompareViewModel)((ITabCompareContainerViewModelFactory)containterCompareViewModelFactory).CreatePageContainer(uidModelInfo, compareViewModelInfo, compareItemEqualityChangeNotification, uidModelWrapperFactory.ParameterCompareLabelProvider);
                }
                else
                {
                    tabContainerViewModel = containterCompareViewModelFactory.CreateViewModel(uidModelInfo, compareViewModelInfo, compareItemEqualityChangeNotification, compareRendererBehavior, uidModelWrapperFactory.ParameterCompareLabelProvider);
                }
            }
            else if (!IsParameterClassDynamic((IUidParameterModel)item))
            {
                var parameterModelInfo = new UidModelInfo(item.Uid, compareFromUidContentInfo);
                tabContainerViewModel = parameterCompareViewModelFactory.CreateViewModel(parameterModelInfo, compareViewModelInfo, compareItemEqualityChangeNotification, compareRendererBehavior, parameterLabelProvider, fromContainerModel);
            }

            return tabContainerViewModel;
        }

        private bool IsParameterClassDynamic(IUidParameterModel parameterModel)
        {
            var isClassDynamic = false;

            if (parameterModel != null)
            {
                isClassDynamic = parameterModel.IsClassDynamic();
            }

            return isClassDynamic;
        }

        /// <summary>
        /// Creates the tab control from a model info with no Uid and the shared from-content info;
        /// the content overload then fills it with pages.
        /// </summary>
        private ICompareViewModel ProcessTabContainer()
        {
            var uidModelInfo = new UidModelInfo((IUidBase)null, compareFromUidContentInfo);

            return (ICompareViewModel)((ITabCompareContainerViewModelFactory)containterCompareViewModelFactory).CreateTabContainer(uidModelInfo, compareViewModelInfo, compareItemEqualityChangeNotification, parameterLabelProvider);
        }

        /// <summary>
        /// Awaits the container's content and copies every setting of the passed from-content info
        /// except the content itself, which is replaced. This way each container renders its own
        /// content under the build's read-only, view and callback settings.
        /// </summary>
        private async Task<UidModelInfo> 
            ProcessPopupAndPageItems(IUidContainerModel item, UidContentInfo compareFromUidContentInfo)
        {
            var content = await item.GetContent().ConfigureAwait(false);

            var localCompareFromUidContentInfo = new UidContentInfo(content, compareFromUidContentInfo.IsReadOnly, compareFromUidContentInfo.IsWriteAsOnePopoutAllowed, compareFromUidContentInfo.ViewType, compareFromUidContentInfo.LayoutRule, compareFromUidContentInfo.SubWindowLaunchNotificationCallback, compareFromUidContentInfo.ParameterValueChangeNotificationCallback, compareFromUidContentInfo.ItemErrorCallback, compareFromUidContentInfo.UipLaunchNotificationCallback, compareFromUidContentInfo.RendererBehavior);
            var uidModelInfo = new UidModelInfo(((IUidBaseWrapper)item).Uid, localCompareFromUidContentInfo);

            return uidModelInfo;
        }


        /// <summary>
        /// Completes the IAsyncResult pattern; ar must be an AsyncResult of this result type. A
        /// wrong type, or an exception from EndInvoke, is logged and returns a Success-typed status
        /// whose flag is false, with null items.
        /// </summary>
        public CompareSingleResult<IEnumerable<ICompareViewModel>> EndBuildCollection(IAsyncResult ar)
        {
            var status = default(CompareSingleResult<IEnumerable<ICompareViewModel>>);

            try
            {
                status = ((AsyncResult<CompareSingleResult<IEnumerable<ICompareViewModel>>>)ar).EndInvoke();
            }
            catch (Exception ex)
            {
                var loggerEntry = new CompareContainerLogEntry("An exception occurred while processing CompareContainerCollectionBuilder EndBuildCollection", TraceEventType.Error);
                loggerEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(loggerEntry);
                status = new CompareSingleResult<IEnumerable<ICompareViewModel>>(new Status(null, StatusType.Success, false), null);
            }

            return status;
        }

        /// <summary>
        /// Both this method and ProcessModelItems forward to the same factory call; the content
        /// path uses this one and the model path uses ProcessModelItems.
        /// </summary>
        private IUidBaseWrapper CreateModelWrapper(IUidBase modelBase)
        {
            return uidModelWrapperFactory.CreateModelWrapper(modelBase);
        }

        private IUidBaseWrapper ProcessModelItems(IUidBase item)
        {
            return uidModelWrapperFactory.CreateModelWrapper(item);
        }
    }
}
