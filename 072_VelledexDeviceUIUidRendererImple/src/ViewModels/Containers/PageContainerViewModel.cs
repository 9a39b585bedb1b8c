/*
 * A page-level view model that merges error states reported by its child items and tracks which
 * parameters have an edit in progress. OnErrorNotify records each reporting item's error list
 * under a lock. It merges all lists into a distinct set, sets the page's ErrorState to the first
 * entry and forwards the set to ErrorCallback. Notify adds or removes parameters keyed by
 * ParameterReferenceId and sets IsModified from whether any remain. Dispose clears that tracking
 * and starts unsubscribing in the background before base disposal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
	public sealed class PageContainerViewModel : ContainerViewModel, IPageContainerViewModel
	{
		/// <summary>
		/// Makes the ContainsKey-then-TryAdd/TryRemove sequences and the Any check atomic with
		/// respect to each other, which the concurrent dictionary alone does not do.
		/// </summary>
		private readonly object _reportedModifiedParameterViewModelDictionaryLock = new object();

		/// <summary>
		/// Parameters currently reporting an edit in progress, keyed by ParameterReferenceId. A
		/// non-empty dictionary means the page is modified.
		/// </summary>
		private readonly ConcurrentDictionary<string, IParameterViewModel>
			_reportedModifiedParameterViewModelDictionary =
				new ConcurrentDictionary<string, IParameterViewModel>();

		/// <summary>
		/// Holds the latest error list for each reporting item, with NoError removed. An item whose
		/// list becomes empty is dropped from the dictionary.
		/// </summary>
		private readonly Dictionary<IItemViewModel, List<ErrorState>> _errorStatesDictionary;
		/// <summary>
		/// The distinct union of all lists in _errorStatesDictionary. It is rebuilt on every
		/// OnErrorNotify and passed to ErrorCallback.
		/// </summary>
		private List<ErrorState> _mostSevereErrorStates;

		private readonly IContainerDefaultLabelProvider _containerDefaultLabelProvider;
		private readonly object _errorStatesDictionaryLock = new object();

		private bool _isDisposed;
		private bool _isNotificationHidden;
		private bool _isLoadingIndicatorDisabled;
		private bool _isSelected;
		private bool _isModified;
		private bool _isPageScrollEnabled;

		public bool IsNotificationHidden
		{
			get => _isNotificationHidden;
			private set => _isNotificationHidden = value;
		}

		public bool IsLoadingIndicatorDisabled
		{
			get => _isLoadingIndicatorDisabled;
			private set => _isLoadingIndicatorDisabled = value;
		}

		/// <summary>
		/// A plain setter, so no change notification is raised, unlike IsModified and
		/// IsPageScrollEnabled.
		/// </summary>
		public bool IsSelected
		{
			get => _isSelected;
			set => _isSelected = value;
		}

		public bool IsModified
		{
			get => _isModified;
			set => RaiseAndSetIfChanged(ref _isModified, value);
		}

		public bool IsPageScrollEnabled
		{
			get => _isPageScrollEnabled;
			set => RaiseAndSetIfChanged(ref _isPageScrollEnabled, value);
		}

		public PageContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, IContainerDefaultLabelProvider containerDefaultLabelProvider, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator) : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator)
		{
			// The page starts in the Broken state, and this constructor does not change it
			// afterwards.
			State = ItemState.Broken;

			Logger.Log(new LogEntry($"{GetType().Name}", TraceEventType.Information));

			_errorStatesDictionary = new Dictionary<IItemViewModel, List<ErrorState>>();
			_mostSevereErrorStates = new List<ErrorState>();

			if (containerDefaultLabelProvider == null)
				throw new ArgumentNullException(nameof(containerDefaultLabelProvider));
			_containerDefaultLabelProvider = containerDefaultLabelProvider;
			IsNotificationHidden = true;
			IsLoadingIndicatorDisabled = true;
			IsPageScrollEnabled = true;

			// Applies the minimum-column rule at once. It only has an effect if LayoutRule is
			// already set by the time the constructor reaches this call.
			CalculateSize();
		}

		public override void CalculateSize()
		{
			if (LayoutRule == null)
				return;

			// The span only ever grows here. For example, XSpanCount 2 with
			// MinimumNumberOfColumnsVisible 4 becomes 4, while 6 stays 6.
			XSpanCount = XSpanCount < LayoutRule.MinimumNumberOfColumnsVisible
				? LayoutRule.MinimumNumberOfColumnsVisible
				: XSpanCount;
			base.CalculateSize();
		}

		public void UpdatePageXSpan (ushort updatedXSpan)
		{
			// Assigns the span directly, so the column minimum is not applied until CalculateSize
			// runs again.
			XSpanCount = updatedXSpan;
		}

		public void CreateLayoutManager()
		{
			// Builds the manager from LayoutRule as it is at call time.
			LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
		}
		
		public override void SetErrorState(ErrorState errorState, bool willNotify = true)
		{
			// Sends the page's own error through the same path as child reports, keyed by the page
			// itself. willNotify is not read.
			OnErrorNotify(new List<ErrorState>() { errorState }, this);
		}

		public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
		{
			IItemViewModel viewModel = s as IItemViewModel;
			if (viewModel == null) throw new ArgumentException("s is not of type of IItemViewModel!");

			// While a content publish is processing, reports whose source status data contains
			// InformationModelStatus.Warn are dropped before any logging or recording.
			if (IsProcessingContentPublish)
			{
				var sourceStatusDataStatusCodeList = (ExtractStatusData(viewModel.Status));

				if (sourceStatusDataStatusCodeList.Find(x =>
					x is InformationModelStatus &&
					(InformationModelStatus)x==InformationModelStatus.Warn) != null)
					return;
			}

			var stringBuilder = new StringBuilder();
			stringBuilder.Append($"\"{this.GetType().Name} - {Label} - NodeId: {NodeId}\" Container was notified with an error. Will bubble up error through callback.");

			if (errorStates != null)
			{
				stringBuilder.Append("\nErrorStates: \n\n");

				foreach (ErrorState errorState in errorStates.ToList())
					stringBuilder.Append(string.Format("\n{0}", errorState));
			}

			var newEntry = new UidRendererLogEntry(stringBuilder.ToString(),
				new List<string>() { "OnErrorNotify" }, TraceEventType.Error);
			newEntry.ExtendedProperties.Add("SourceStatus", viewModel.Status);

			Logger.Log(newEntry);

			lock (_errorStatesDictionaryLock)
			{
				// Works on a copy, so removing NoError leaves the caller's collection untouched.
				// For a newly added item, this copy becomes its stored list.
				var errorStateList = errorStates.ToList();

				// List.Remove drops only the first NoError occurrence.
				if (errorStateList.Contains(ErrorState.NoError))
					errorStateList.Remove(ErrorState.NoError);

				// For example, item A reports [X, NoError], which is stored as [X]. A later
				// [NoError] from A empties the list, so A is removed. An unknown item that reports
				// only NoError adds nothing.
				if (_errorStatesDictionary.ContainsKey(viewModel))
				{
					if (errorStateList.Count >= 1)
					{
						_errorStatesDictionary[viewModel].Clear();
						_errorStatesDictionary[viewModel].AddRange(errorStateList);
					}
					else
						_errorStatesDictionary.Remove(viewModel);
				}
				else if (errorStateList.Count > 0)
				{
					_errorStatesDictionary.Add(viewModel, errorStateList);
				}

				// Distinct keeps the first-seen order, so ErrorState becomes the first entry of
				// whichever item list enumerates first, or NoError when no item has errors.
				var allErrorStates = new List<ErrorState>();
				foreach (var errorStatesListEntry in _errorStatesDictionary.Values)
					allErrorStates.AddRange(errorStatesListEntry);

				_mostSevereErrorStates.Clear();
				_mostSevereErrorStates = allErrorStates.Distinct().ToList();

				ErrorState = _mostSevereErrorStates.Count >= 1
					? _mostSevereErrorStates.First()
					: ErrorState.NoError;

				// The callback runs while _errorStatesDictionaryLock is still held.
				if (ErrorCallback != null)
					ErrorCallback.OnErrorNotify(_mostSevereErrorStates, this);
				else
				{
					Logger.Log(new UidRendererLogEntry("ErrorCallback is null", new List<string>() { "OnErrorNotify" },
						TraceEventType.Warning));
				}
			}
		}

		protected override void LoadUidContent(IUidLayout<IUidLayoutContent> uidLayout)
		{
			if (uidLayout == null)
				throw new ArgumentNullException(nameof(uidLayout));

			// The base load runs first so Label can come from the layout. The default label fills
			// in only when Label is still null or empty.
			base.LoadUidContent(uidLayout);

			if (string.IsNullOrEmpty(Label))
			{
				Label = _containerDefaultLabelProvider.GetDefaultLabel();
			}
		}

		public override void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
		{
			if (parameterViewModel == null)
				throw new ArgumentNullException(nameof(parameterViewModel));

			const string logMethodName = "Notify";
			var callerEntityName = "PageContainer";

			var stringBuilder = new StringBuilder("Notify that edit in progress state in a parameter has change: " +
												  $"\n\tPage Label : \"{Label}\"" +
												  $"\n\tParameter Label : \"{parameterViewModel.Label}\"" +
												  $"\n\tParameter isEditInProgress : {isEditInProgress}");
			if (parameterViewModel.IsModified != null)
				stringBuilder.Append($"\n\tIsModified Attribute: {parameterViewModel.IsModified.Data}");

			// Numbers the steps appended to the log message below.
			var step = 0;
			if (isEditInProgress)
			{
				lock (_reportedModifiedParameterViewModelDictionaryLock)
				{
					// Adding the same parameter twice is harmless, because the key check turns a
					// repeat into a logged no-op.
					if (!_reportedModifiedParameterViewModelDictionary.ContainsKey(parameterViewModel
						.ParameterReferenceId))
					{
						stringBuilder.Append(
							$"\n{++step}. Parameter NOT yet in dictionary. Will add it to _reportedModifiedParameterViewModelDictionary.");
						_reportedModifiedParameterViewModelDictionary.TryAdd(parameterViewModel.ParameterReferenceId,
							parameterViewModel);
					}
					else
					{
						stringBuilder.Append(
							$"\n{++step}. Parameter already in the dictionary. No need to add it.");
					}
				}
			}
			else
			{
				lock (_reportedModifiedParameterViewModelDictionaryLock)
				{
					if (_reportedModifiedParameterViewModelDictionary.ContainsKey(parameterViewModel
						.ParameterReferenceId))
					{
						// removedViewModel is null when nothing was removed.
						_reportedModifiedParameterViewModelDictionary.TryRemove(parameterViewModel.ParameterReferenceId, out var removedViewModel);
						stringBuilder.Append(
							$"\n{++step}. Parameter found in dictionary. Will remove it to _reportedModifiedParameterViewModelDictionary. IsSuccessful? {removedViewModel != null}");
					}
					else
					{
						stringBuilder.Append(
							$"\n{++step}. Parameter NOT in the dictionary. No need to remove it.");
					}
				}
			}

			bool? newModifiedValue;
			lock (_reportedModifiedParameterViewModelDictionaryLock)
			{
				// For example, if two parameters start editing and one finishes, IsModified stays
				// true. It becomes false only when the second one finishes too.
				newModifiedValue = _reportedModifiedParameterViewModelDictionary.Any();
			}
			// RaiseAndSetIfChanged raises a notification only when the value actually changes.
			IsModified = newModifiedValue.Value;

			stringBuilder.Append(
				$"\n{++step}. Is any parameter in page modified? {IsModified}");
			Logger.Log(new ContainerLogEntry(Label, stringBuilder.ToString(), new List<string>() { callerEntityName, logMethodName }, TraceEventType.Information));
		}

		protected override void Dispose(bool disposing)
		{
			// Second and later calls return immediately.
			if (_isDisposed)
				return;

			lock (_reportedModifiedParameterViewModelDictionaryLock)
			{
				// UnsubscribeAsync is started on the thread pool and not awaited, so Dispose may
				// return before unsubscribing finishes.
				System.Threading.Tasks.Task.Run(async () =>
					await UnsubscribeAsync())
					.ConfigureAwait(false);

				_reportedModifiedParameterViewModelDictionary.Clear();
			}

			// The page is marked disposed before base disposal runs.
			_isDisposed = true;

			base.Dispose(disposing);
		}
	}
}
