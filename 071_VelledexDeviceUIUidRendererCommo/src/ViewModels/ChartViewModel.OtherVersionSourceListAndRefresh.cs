/*
 * Builds a chart's initial list of source view models from its content and runs refresh steps
 * across those sources. ConstructInitialSourceListAsync reads the content's source results and
 * records their Status. On a missing or failed result it also sets the failed and error state. It
 * then creates, configures and initializes a view model for each usable source, and the finished
 * list replaces InitialSourceList. RefreshActionGetDataAsync refreshes every parameter of one
 * source together, PostRefreshActionAsync does the same for each entry of SourceList, and both log
 * exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels;

/// <inheritdoc cref="IChartViewModel"/>
[SuppressMessage("ReSharper", "VirtualMemberCallInConstructor", Justification = "This is base behavior - this is expected")]
[SuppressMessage("Usage", "VSTHRD100", Justification = "This is base behavior - it catches errors")]
[SuppressMessage("Usage", "VSTHRD101", Justification = "This is base behavior - it catches errors")]
public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel, IMinMaxChangeCallback
{
    #region Declarations and Constructors

    static ChartViewModel()
    {
        // Created once for the type, so every chart instance shares the same _mutex.
        _mutex = new AwaitableLock();
    }

    #endregion

    #region Abstracts
    /// <summary>
    /// Empty body; calling it has no effect.
    /// </summary>
    public void Update() { }

    #endregion

    #region Overrides

    /// <inheritdoc/>
    protected override async Task ConstructInitialSourceListAsync()
    {
        if (Content == null)
            return;

        ResultList<IUidSource> sourceList = Content.GetSourceList();

        UidRendererServiceLocator.Instance.Logger.Log(
            new ChartLogEntry("1.1 Chart: SetInitialSourceList", TraceEventType.Information));

        Status = sourceList?.Status;

        // A failed status does not return here: the list is still cleared below, and any items the
        // result carries are still processed.
        if (sourceList == null || !sourceList.Status.IsSuccessful)
        {
            State = ItemState.Failed;

            SetErrorState(ErrorState.BadRequest, true);
        }

        // Cleared before the empty check, so a result with no items leaves InitialSourceList
        // empty.
        InitialSourceList.Clear();

        if (sourceList?.ItemsList == null || sourceList.ItemsList.Count <= 0)
        {
            sourceList = null;
            return;
        }

        // View models collect in this separate list, which replaces InitialSourceList only after
        // the loop.
        SourceListViewModel tmpSourceList = [];

        foreach (SingleResult<IUidSource> sourceResult in sourceList.ItemsList.ToList())
        {
            IUidSource source = sourceResult.Data;

            // Null data and sources whose validity check returns false are skipped without
            // logging.
            if (source == null || !source.GetValidity().Data)
                continue;

            try
            {
                IItemViewModel itemViewModel = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(source);

                if (itemViewModel == null) continue;

                itemViewModel.IsReadOnly = IsReadOnly;
                itemViewModel.View = View;
                itemViewModel.SetErrorNotificationCallback(this);

                // A view model that is not an ISourceViewModel has already been configured above
                // but is dropped here.
                if (itemViewModel is not ISourceViewModel sourceViewModel) continue;
                tmpSourceList.Add(sourceViewModel);

                // The view model is added before this call, so if initialization throws it stays
                // in the list; the catch below only logs.
                await sourceViewModel.InitializeDataAsync();

                UidRendererServiceLocator.Instance.Logger.Log(
                    new ChartLogEntry($"ChartViewModel: SetInitialSourceList {sourceViewModel.MemberDescription ?? sourceViewModel.Label ?? string.Empty}", TraceEventType.Information));

                if (sourceViewModel.VerticalAxis != null)
                {
                    // A missing Scaling result falls back to the enum's default value.
                    sourceViewModel.CurrentScaling = (ScalingEnum)(sourceViewModel.VerticalAxis.Scaling?.Data ?? default(ScalingEnum));

                    // Every axis gets the same list object as its callback, so min/max changes
                    // from any source reach the whole list that becomes InitialSourceList.
                    sourceViewModel.VerticalAxis.MinMaxChangeCallback = tmpSourceList;
                }
            }
            catch (Exception e)
            {
                var logEntry = new ChartLogEntry("ChartViewModel: Cannot create VM.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);

                Logger.Log(logEntry);
            }
        }

        InitialSourceList = tmpSourceList;
        // Empties the result's items once their view models are built.
        sourceList.ItemsList.Clear();
        tmpSourceList = null;
        sourceList = null;
    }

    /// <summary>
    /// Refreshes the data of all parameters of the given source.
    /// </summary>
    protected internal async Task RefreshActionGetDataAsync(ISourceViewModel sourceViewModel)
    {
        try
        {
            if (sourceViewModel is null)
                return;

            var collectionOfTasks = new ConcurrentBag<Task>();

            // Parallel.ForEach only starts the refresh tasks; ConcurrentBag is used because the
            // lambda runs on several threads at once.
            Parallel.ForEach(sourceViewModel.Parameters.ToList(), (parameter) =>
            {
                collectionOfTasks.Add(parameter.RefreshActionAsync());
            });

            // If any refresh faults, the await rethrows one of the exceptions, and the catch below
            // logs only that one.
            await Task.WhenAll(collectionOfTasks).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            var logEntry = new ChartLogEntry("An exception occurred on RefreshActionGetDataAsync", TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);

            Logger.Log(logEntry);
        }
    }

    /// <inheritdoc/>
    protected internal override async Task PostRefreshActionAsync()
    {
        try
        {
            // A null SourceList makes this a no-op.
            if (SourceList is not null)
            {
                var collectionOfTasks = new ConcurrentBag<Task>();

                Parallel.ForEach(SourceList.ToList(), (item) =>
                {
                    collectionOfTasks.Add(item.PostRefreshActionAsync());
                });

                // As in the parameter refresh, one faulted item ends the await with a single
                // logged exception.
                await Task.WhenAll(collectionOfTasks).ConfigureAwait(false);
            }
        }
        catch (Exception e)
        {
            var logEntry = new ChartLogEntry("An exception occurred on PostRefreshActionAsync", TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);

            Logger.Log(logEntry);
        }
    }

    #endregion
}
