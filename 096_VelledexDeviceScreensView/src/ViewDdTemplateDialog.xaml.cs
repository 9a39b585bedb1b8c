using System.Windows;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.View
{
    /// <summary>
    /// Dialog showing the device description templates; its view model is set as DataContext.
    /// </summary>
    public partial class ViewDdTemplateDialog : Window
    {
        private readonly ILogger logger;

        /// <summary>Initializes the dialog.</summary>
        public ViewDdTemplateDialog(ILogger logger)
        {
            this.logger = logger;
            this.InitializeComponent();
        }

        /// <summary>Shows the dialog over its owner and returns when it is closed.</summary>
        public void ShowAsDialogToOwner()
        {
            this.logger?.Log(new LogEntry("ViewDdTemplateDialog: showing the templates of " + this.Title));
            this.ShowDialog();
        }
    }
}
