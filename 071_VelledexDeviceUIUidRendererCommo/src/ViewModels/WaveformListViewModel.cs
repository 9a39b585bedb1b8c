/*
 * Holds a graph's waveform view models as an observable collection, together with the selected
 * waveform and the flags for loading and editing. InitEditDataPointsCommand starts editing by
 * loading and subscribing the selected waveform's editable data. Property setters go through Set,
 * which raises PropertyChanged only when the value really changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.Utilities.Common.Command;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// The waveforms of a graph, with the one selected for editing and its editing state.
    /// </summary>
    public class WaveformListViewModel : ObservableCollection<IWaveformViewModel>, IWaveformListViewModel
    {
        private bool isEditing;
        private bool isLoading;
        private bool isReadyForEdit;
        private IWaveformViewModel selected;

        public WaveformListViewModel()
        {
            // The command ignores its parameter and always acts on the current Selected waveform.
            InitEditDataPointsCommand = new CommonAsyncCommand(_ => InitEditDataPointsAsync());
        }

        public bool IsEditing { get => isEditing; set => Set(ref isEditing, value, nameof(IsEditing)); }

        public bool IsLoading { get => isLoading; set => Set(ref isLoading, value, nameof(IsLoading)); }

        public bool IsReadyForEdit { get => isReadyForEdit; set => Set(ref isReadyForEdit, value, nameof(IsReadyForEdit)); }

        public IWaveformViewModel Selected { get => selected; set => Set(ref selected, value, nameof(Selected)); }

        /// <inheritdoc/>
        public ICommand InitEditDataPointsCommand { get; }

        /// <summary>
        /// Loads and subscribes the editable data points of the selected waveform, then enters editing.
        /// </summary>
        private async Task InitEditDataPointsAsync()
        {
            // With nothing selected the command does nothing and the flags stay as they are.
            if (Selected == null)
            {
                return;
            }

            // IsLoading stays true while the load runs and is reset in the finally block even if
            // loading throws. IsEditing is set only after the load succeeds.
            IsLoading = true;
            try
            {
                await Selected.InitAndSubscribeEditableDataAsync();
                IsEditing = true;
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            // Equal values, including two nulls, raise no notification.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            // The collection's own protected OnPropertyChanged is used, so these properties notify
            // through the same PropertyChanged event as Count and the indexer.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
