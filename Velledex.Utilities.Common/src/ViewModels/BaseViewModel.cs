using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.Utilities.Common.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification, setters that notify only on a
    /// change, the logger, and work queued to a background thread.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected BaseViewModel()
        {
        }

        protected BaseViewModel(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// For a view model that works on the given dispatcher's thread.
        /// </summary>
        protected BaseViewModel(Dispatcher dispatcher, ILogger logger)
        {
            Dispatcher = dispatcher;
            Logger = logger;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The logger given at construction (null when none was given).
        /// </summary>
        protected ILogger Logger { get; set; }

        /// <summary>
        /// The dispatcher given at construction (null when none was given).
        /// </summary>
        protected Dispatcher Dispatcher { get; }

        /// <summary>
        /// Raises PropertyChanged for the property; called from a property setter it takes the
        /// setter's property name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Another name for <see cref="OnPropertyChanged"/>.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged for the property, unless the field already
        /// holds an equal value.
        /// </summary>
        protected void RaiseAndSetIfChanged<T>(string propertyName, ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// As above, with the property named by an expression: <c>() => Property</c>.
        /// </summary>
        protected void RaiseAndSetIfChanged<T>(Expression<Func<T>> property, ref T field, T value)
        {
            RaiseAndSetIfChanged(Nameof.Property(property), ref field, value);
        }

        /// <summary>
        /// As above, with the property named by the calling setter unless a name is given.
        /// </summary>
        protected void RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            RaiseAndSetIfChanged(propertyName, ref field, value);
        }

        /// <summary>
        /// Runs doWork with the argument on a background thread, then completedCallback with the
        /// outcome (result or error) through the caller's synchronization context (on the UI
        /// thread when queued from it). An exception in doWork reaches completedCallback as its
        /// Error.
        /// </summary>
        protected void QueueWork(object argument, Action<DoWorkEventArgs> doWork, Action<RunWorkerCompletedEventArgs> completedCallback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => doWork(e);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                worker.Dispose();
                completedCallback(e);
            };
            worker.RunWorkerAsync(argument);
        }
    }
}
