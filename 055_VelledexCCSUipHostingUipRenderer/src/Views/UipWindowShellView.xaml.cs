namespace Velledex.CCS.UipHosting.UipRenderer.Views
{
    using System.Windows;
    using System.Windows.Threading;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;

    /// <summary>
    /// The window a UIP is shown in: the renderer's load error and the shell's error list, then the UIP's control
    /// above its action buttons, titled by the shell view model, which also decides whether the window may close.
    /// </summary>
    public partial class UipWindowShellView : Window
    {
        /// <param name="viewModel">The shell view model of the UIP (the window's data context).</param>
        /// <param name="isModal">Whether the window is a dialog to the application's main window.</param>
        /// <param name="dispatcher">The dispatcher of the UI thread the window is made and shown on.</param>
        public UipWindowShellView(IUipWindowShellViewModel viewModel, bool isModal, Dispatcher dispatcher)
        {
            InitializeComponent();
            DataContext = viewModel;
            IsModal = isModal;
            UiDispatcher = dispatcher;
            Closing += viewModel.OnWindowClosing;
        }

        public bool IsModal { get; }

        public Dispatcher UiDispatcher { get; }

        /// <summary>
        /// Shows the window as a dialog owned by the application's main window (when there is one other than this
        /// window); returns when it closes.
        /// </summary>
        public void ShowAsDialogToOwner()
        {
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != this && owner.IsLoaded)
            {
                Owner = owner;
            }

            ShowDialog();
        }
    }
}
