using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.ViewModels
{
    /// <summary>
    /// Defines a DD Template that can be applied onto a View
    /// </summary>
    public class DdTemplateViewModel : BaseViewModel, IDdTemplateViewModel
    {
        /// <summary>
        /// Represents a View
        /// </summary>
        private readonly IView view;

        /// <summary>
        /// Represents the DdTemplate
        /// </summary>
        private readonly SingleResult<IDdTemplate> ddTemplate;

        /// <summary>
        /// Logger used for logging diagnostic messages. Will be injected.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Represents the DD Template label
        /// </summary>
        private string label;

        /// <summary>
        /// Represents the DD Template help
        /// </summary>
        private string help;

        /// <summary>
        /// Represents the DD Template status
        /// </summary>
        private string status;

        /// <summary>
        /// Gets or sets the DD Template Name.
        /// </summary>
        /// <value>
        /// The Label.
        /// </value>
        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                label = value;

                // "set_Label" minus its four-character prefix gives "Label", the name bound in the
                // view; this notifies on every set, even when the value is unchanged.
                OnPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Gets or sets the DD Template Help.
        /// </summary>
        /// <value>
        /// The Help.
        /// </value>
        public string Help
        {
            get
            {
                return help;
            }

            set
            {
                help = value;

                OnPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Gets or sets the status of applying the DD Template.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status
        {
            get
            {
                return status;
            }

            set
            {
                status = value;

                OnPropertyChanged(MethodBase.GetCurrentMethod().Name.Substring(4));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DdTemplateViewModel" /> class.
        /// </summary>
        /// <param name="view">The view the DD Template is applied to.</param>
        /// <param name="ddTemplate">DdTemplate Object</param>
        /// <param name="label">The DD Template Name.</param>
        /// <param name="help">The Help of DD Template.</param>
        /// <param name="logger">The Logger reference for logging messages.</param>
        public DdTemplateViewModel(IView view, SingleResult<IDdTemplate> ddTemplate, string label, string help, ILogger logger)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (ddTemplate == null)
            {
                throw new ArgumentNullException("ddTemplate");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // Only view, ddTemplate and logger are checked for null; label and help may be null.
            this.view = view;
            this.ddTemplate = ddTemplate;
            this.logger = logger;
            Label = label;
            Help = help;
            // Starts empty so no outcome is shown until ApplyDdTemplate is called.
            Status = string.Empty;
        }

        /// <summary>
        /// Applies the Dd Template.
        /// </summary>
        public void ApplyDdTemplate(IView view)
        {
            // Set before the task starts so the view shows the in-progress text while the
            // background apply runs.
            Status = DeviceScreenResource.AddDdTemplateStatusBegin;
            #pragma warning disable 4014
            // The work runs on a thread-pool task that is not awaited, so this method returns
            // with Status still at the begin text. Exceptions thrown inside the task are
            // caught and logged by the handlers within the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ApplyDdTemplate();
                }
                catch (Velledex.CCS.Common.Status.StatusException statusException)
                {
                    RendererLogEntry.DdTemplatesLogEntry log = new RendererLogEntry.DdTemplatesLogEntry("Status Exception ecountered while applying the DD Template.", TraceEventType.Error);
                    log.ExtendedProperties.Add("Status", statusException);
                    logger.Log(log);
                    Status = DeviceScreenResource.AddDdTemplateStatusFail;
                }
                catch (Exception exception)
                {
                    RendererLogEntry.DdTemplatesLogEntry log = new RendererLogEntry.DdTemplatesLogEntry("An Exception ecountered while applying the DD Template.", TraceEventType.Error);
                    log.ExtendedProperties.Add("Exception", exception);
                    logger.Log(log);
                    Status = DeviceScreenResource.AddDdTemplateStatusFail;
                }
            });
            #pragma warning restore 4014
        }

        /// <summary>
        /// Applies the Dd Template.
        /// </summary>
        private void ApplyDdTemplate()
        {
            // BrowseName of the template passed in at construction is applied to the view held in
            // the field; the view argument of the public overload is not used. Status is set from
            // the task thread, so property-change notifications are raised off the UI thread.
            if (view.ApplyDdTemplate(ddTemplate.Data.BrowseName).Status.IsSuccessful.Equals(true))
            {
                Status = DeviceScreenResource.AddDdTemplateStatusSuccess;
            }
            else
            {
                Status = DeviceScreenResource.AddDdTemplateStatusFail;
                // The failure status text is logged as the error detail because the result of the
                // apply call is not kept beyond its success check.
                RendererLogEntry.DdTemplatesLogEntry log = new RendererLogEntry.DdTemplatesLogEntry("Applying " + ddTemplate.Data.BrowseName + " DD Template failed.", TraceEventType.Error);
                log.ExtendedProperties.Add("Error", Status);
                logger.Log(log);
            }
        }
    }
}
