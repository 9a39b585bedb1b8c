/*
 * Loads DD templates from the view on a background task started by the constructor, keeps only
 * those that loaded successfully and are marked valid, sorts them by label and publishes them as
 * one new collection. RetrieveStatus starts at NotStart and is set to Complete when loading ends,
 * whether it succeeded or was stopped by an error. Applying a template goes through
 * AddTemplateCommand, which is enabled only while a template is selected and IsApplying is false.
 * Executing it sets IsApplying, then runs the apply on a worker task that clears the flag when it
 * finishes or fails.
 */
namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    using Common;
    using Common.LanguageResource;
    using Common.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;

    #region Class Description

    /// <summary>
    /// ViewModel class for DD template.
    /// </summary>
    #endregion
    public class DdTemplateContentViewModel : DeviceScreenBaseViewModel
    {
        #region Private Variables

        /// <summary>
        ///  Private variable for View
        /// </summary>
        private IView view;

        /// <summary>
        /// Private variable for Logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        ///  Private variable for DdTemplateViewModel
        /// </summary>
        private ObservableCollection<IDdTemplateViewModel> ddTemplateViewModels;

        /// <summary>
        ///  Private variable for IsDdTemplateDefined
        /// </summary>
        private bool isDdTemplateDefined;

        /// <summary>
        ///  Private variable for RetrieveStatus
        /// </summary>
        private RetrieveDdTemplatesState retrieveStatus;

        /// <summary>
        ///  Private variable for AddTemplateCommand
        /// </summary>
        private PropertyChangedDelegateCommand addTemplateCommand;

        /// <summary>
        ///  Private variable for SelectedDdTemplate
        /// </summary>
        private DdTemplateViewModel selectedDdTemplate;

        /// <summary>
        ///  Private variable for IsApplying
        /// </summary>
        private bool isApplying;

        #endregion

        #region Properties 

        /// <summary>
        /// Gets or sets the View
        /// </summary>
        #region Property description
        ///Parameter:- IView View
        ///The View Dd Template for operations.
        #endregion
        public IView View
        {
            get
            {
                return this.view;
            }
            set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// Gets or sets the DdTemplateViewModels.
        /// </summary>
        #region Property description
        ///Parameter:- ObservableCollection<IDdTemplateViewModel> DdTemplateViewModels
        ///Indicates the Dd Templates ViewModels that are taken into further processing.
        #endregion
        public ObservableCollection<IDdTemplateViewModel> DdTemplateViewModels
        {
            get
            {
                return this.ddTemplateViewModels;
            }
            set
            {
                this.ddTemplateViewModels = value;
                // The whole collection is replaced rather than edited in place, so this single
                // notification is what tells bindings the template list changed.
                this.OnPropertyChanged(nameof(this.DdTemplateViewModels));
            }
        }

        /// <summary>
        /// Gets or sets the Status whether DdTemplates are defined or not.
        /// </summary>
        #region Property description
        ///Parameter:- bool IsDdTemplateDefined
        ///The indication is used to set status whether DdTemplate are defined or not.
        #endregion
        public bool IsDdTemplateDefined
        {
            get
            {
                return this.isDdTemplateDefined;
            }
            set
            {
                this.isDdTemplateDefined = value;
                this.OnPropertyChanged(nameof(this.IsDdTemplateDefined));
            }
        }

        /// <summary>
        /// Gets or sets the retrieval status of the DdTemplates.
        /// </summary>
        #region Property description
        ///Parameter:- RetrieveDdTemplatesState RetrieveStatus
        ///The indication is used to set the retrieval status of the DdTemplates.
        #endregion
        public RetrieveDdTemplatesState RetrieveStatus
        {
            get
            {
                return this.retrieveStatus;
            }
            set
            {
                this.retrieveStatus = value;
                this.OnPropertyChanged(nameof(this.RetrieveStatus));
            }
        }

        /// <summary>
        /// Gets or sets the Add Template command.
        /// </summary>.
        #region Property description
        ///Parameter:- PropertyChangedDelegateCommand AddTemplateCommand
        ///The command used to apply the selected DdTemplate.
        #endregion
        public PropertyChangedDelegateCommand AddTemplateCommand
        {
            get
            {
                return this.addTemplateCommand;
            }
            set
            {
                this.addTemplateCommand = value;
                this.OnPropertyChanged(nameof(this.AddTemplateCommand));
            }
        }

        /// <summary>
        /// Gets or sets the selected DdTemplate.
        /// </summary>.
        #region Property description
        ///Parameter:-DdTemplateViewModel SelectedDdTemplate
        ///The indication is used to set undergoing DdTemplate.
        #endregion
        public DdTemplateViewModel SelectedDdTemplate
        {
            get
            {
                return this.selectedDdTemplate;
            }
            set
            {
                this.selectedDdTemplate = value;
                this.OnPropertyChanged(nameof(this.SelectedDdTemplate));
            }
        }

        /// <summary>
        /// Gets or sets the Is Applying flag.
        /// </summary>.
        #region Property description
        ///Parameter:- bool IsApplying
        ///The indication is used to know whether DdTemplate are being applied or not.
        #endregion
        public bool IsApplying
        {
            get
            {
                return this.isApplying;
            }
            set
            {
                this.isApplying = value;
                this.OnPropertyChanged(nameof(this.IsApplying));
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the DdTemplateContentViewModel class.
        /// </summary>
        /// <param name="logger">Logging object.</param>
        /// <param name="errorHandler">DeviceScreen error handler.</param>
        /// <param name="view">CCST client used for communication with device.</param>
        public DdTemplateContentViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IView view)
            : base(logger, errorHandler)
        {
            // The base constructor has already received these arguments; these checks reject nulls
            // before any state or background work is set up.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException(nameof(errorHandler));
            }

            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            // The logger field is passed on to each DdTemplateViewModel, while log entries written
            // here go through the inherited Logger.
            this.View = view;
            this.logger = logger;

            // Initial state while nothing has loaded: no templates defined, no apply running,
            // retrieval not started and an empty collection for bindings.
            this.IsDdTemplateDefined = false;
            this.IsApplying = false;
            this.RetrieveStatus = RetrieveDdTemplatesState.NotStart;
            this.DdTemplateViewModels = new ObservableCollection<IDdTemplateViewModel>();

            // The execute delegate calls the one-parameter ApplyDdTemplate overload, which ignores
            // its argument; CanApplyDdTemplate decides whether the command is enabled.
            this.AddTemplateCommand = new PropertyChangedDelegateCommand(
                                                   this,
                                               obj =>
                                               {
                                                   this.ApplyDdTemplate(null);
                                               },
                                               this.CanApplyDdTemplate);
            // These are the two properties read by CanApplyDdTemplate, registered with the command
            // alongside it.
            this.AddTemplateCommand.Properties.Add(nameof(this.SelectedDdTemplate));
            this.AddTemplateCommand.Properties.Add(nameof(this.IsApplying));

            // Loading is started and not awaited, so the constructor returns at once and the
            // property setters below raise their change notifications from a worker thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    this.GetAllTemplates();
                }
                catch (Exception ex)
                {
                    // Any exception from GetAllTemplates ends up here, including the
                    // ArgumentNullException for a null result and any failure reading a template
                    // attribute. RetrieveStatus is set to Complete so the retrieval state reads as
                    // finished even after a failure.
                    var deviceScreenLogEntry = new DdTemplateLogEntry("Error ecountered while getting all DD Templates.", System.Diagnostics.TraceEventType.Error);
                    deviceScreenLogEntry.ExtendedProperties.Add("Exception", ex);
                    this.Logger.Log(deviceScreenLogEntry);
                    this.RetrieveStatus = RetrieveDdTemplatesState.Complete;
                }
            });
        }

        /// <summary>
        /// Example: a template is selected but IsApplying is true, so this returns false and a
        /// second apply cannot start while the first is running.
        /// </summary>
        private bool CanApplyDdTemplate(object obj)
        {
            return (this.SelectedDdTemplate != null) && (!this.IsApplying);
        }

        private void ApplyDdTemplate(object obj)
        {
            // The loop body runs exactly once and ends at the break.
            while (true)
            {
                // Set synchronously before the task starts, so the command's predicate turns false
                // as soon as the user triggers it.
                this.IsApplying = true;

                try
                {
                    // The task is not awaited, so this method returns at once. The outer catch
                    // only sees exceptions raised while starting the task; errors inside the task
                    // are handled by the inner catch.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            this.ApplyDdTemplate();
                        }
                        catch (Exception ex)
                        {
                            var taskLogEntry = new DdTemplateLogEntry("Error ecountered while applying DD Template.", System.Diagnostics.TraceEventType.Error);
                            taskLogEntry.ExtendedProperties.Add("Exception", ex);
                            this.Logger.Log(taskLogEntry);
                            // Clearing the flag after a failed apply lets the command become
                            // enabled again.
                            this.IsApplying = false;
                        }
                    }).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    var deviceScreenLogEntry = new DdTemplateLogEntry("Error ecountered while applying DD Template.", System.Diagnostics.TraceEventType.Error);
                    deviceScreenLogEntry.ExtendedProperties.Add("Exception", ex);
                    this.Logger.Log(deviceScreenLogEntry);
                }

                break;
            }
        }

        /// <summary>
        /// Runs on the constructor's worker task and fills DdTemplateViewModels from the view's
        /// list. The list is treated in three tiers: a failure of the whole list stops loading, a
        /// failed or invalid template is skipped, and an exception while reading attributes stops
        /// the load and is handled by the constructor's catch.
        /// </summary>
        private void GetAllTemplates()
        {
            ResultList<IDdTemplate> allDdTemplates = this.View.GetAllTemplates();

            // The thrown exception is caught in the constructor's task, which logs it and marks
            // retrieval Complete.
            if (allDdTemplates == null)
            {
                throw new ArgumentNullException(nameof(allDdTemplates));
            }

            // Whole-list failure: the inner statuses are logged, the collection stays empty and
            // IsDdTemplateDefined stays false.
            if (!allDdTemplates.Status.IsSuccessful)
            {
                DdTemplateLogEntry deviceScreenLogEntry = new DdTemplateLogEntry("Error ecountered while getting all DD Templates.", System.Diagnostics.TraceEventType.Error);
                deviceScreenLogEntry.ExtendedProperties.Add("Error", $"{allDdTemplates.Status.InnerStatuses}");
                this.Logger.Log(deviceScreenLogEntry);

                this.RetrieveStatus = RetrieveDdTemplatesState.Complete;
                return;
            }

            List<IDdTemplateViewModel> ddTemplates = new List<IDdTemplateViewModel>();

            foreach (var ddTemplate in allDdTemplates.ItemsList)
            {
                string ddTemplateLabel = "";
                string ddTemplateHelp = "";

                var result = ddTemplate;

                // A failed entry is logged and skipped; the remaining templates are still
                // processed.
                if (!result.Status.IsSuccessful)
                {
                    DdTemplateLogEntry deviceScreenLogEntry = new DdTemplateLogEntry("Error ecountered while getting DD Template.", System.Diagnostics.TraceEventType.Error);
                    deviceScreenLogEntry.ExtendedProperties.Add("Error", $"{result.Status.InnerStatuses}");
                    this.Logger.Log(deviceScreenLogEntry);

                    continue;
                }

                // The Validity value is cast from object to bool, so a null or non-bool value
                // throws and ends the whole load rather than skipping this one template.
                if (!(bool)result.Data.GetAttribute("Validity").Data.Value)
                {
                    var errorLogEntry = new DdTemplateLogEntry("Stop showing DD Template due to Validity false.", System.Diagnostics.TraceEventType.Information);
                    errorLogEntry.ExtendedProperties.Add("Information", $"{result}'s Validity is false.");
                    this.Logger.Log(errorLogEntry);

                    continue;
                }

                ddTemplateLabel = result.Data.GetAttribute("Label").Data.Value.ToString();
                ddTemplateHelp = result.Data.GetAttribute("Help").Data.Value.ToString();
                // Only Help gets a fallback: an empty help text is replaced by the localized
                // resource string, while an empty label is kept as it is.
                if (string.IsNullOrEmpty(ddTemplateHelp))
                {
                    ddTemplateHelp = DeviceScreenResource.DdTemplateHelpNotAvailable;
                }

                ddTemplates.Add(new DdTemplateViewModel(this.View, result, ddTemplateLabel, ddTemplateHelp, this.logger));
            }

            // Complete is set before the collection is published, so for a short time an observer
            // can see Complete while DdTemplateViewModels is still the empty collection.
            this.RetrieveStatus = RetrieveDdTemplatesState.Complete;

            // With zero usable templates, IsDdTemplateDefined stays false and the empty collection
            // from the constructor remains bound.
            if (ddTemplates.Count == 0)
            {
                return;
            }

            this.IsDdTemplateDefined = true;

            // Uses the default string comparer, which is culture-sensitive; for example, labels
            // "Zeta" and "alpha" come out as "alpha", "Zeta" rather than in ordinal order.
            var orderedDdTemplateViewModels = new ObservableCollection<IDdTemplateViewModel>(ddTemplates.OrderBy(i => i.Label).ToList());
            this.DdTemplateViewModels = orderedDdTemplateViewModels;
        }

        /// <summary>
        /// Runs on the worker task started by the one-parameter overload. It reads
        /// SelectedDdTemplate when the task runs, not when the command was triggered.
        /// </summary>
        private void ApplyDdTemplate()
        {
            if (this.SelectedDdTemplate == null)
            {
                return;
            }

            // IsApplying is cleared only after this call returns normally; if it throws, the
            // caller's catch clears it instead.
            this.SelectedDdTemplate.ApplyDdTemplate(this.View);
            this.IsApplying = false;
        }

        #endregion
    }
}
