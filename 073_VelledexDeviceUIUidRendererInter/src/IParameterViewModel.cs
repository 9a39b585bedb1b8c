namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Data;
    using CCS.Common.Data.ReferenceIdentifier;
    using CCS.Common.Status;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// This class defines the interface for the parameter control view model.
    /// </summary>
    public interface IParameterViewModel : IItemViewModel,
                                            ISubscribable,
                                            IItemViewModelDataInitialization,
                                            IAttributeNotificationCallback,
                                            IParameterChangeNotification,
                                            ISubWindowViewModel,
                                            IContainSubWindowCallback
    {
        /// <summary>
        /// Handling attribute; it can be overridden, so it is also able to revert to a previous
        /// value.
        /// </summary>
        IOverruleDataAttributeViewModel Handling { get; set; }

        IAttributeViewModel CanDownload { get; set; }

        IAttributeViewModel Help { get; set; }

        IAttributeViewModel IsCritical { get; set; }

        IAttributeViewModel IsLoopWarningVariable { get; set; }

        IAttributeViewModel IsFactoryProtectedVariable { get; set; }

        IAttributeViewModel IsModified { get; set; }

        /// <summary>
        /// Marks the parameter for inclusion in a bulk transfer.
        /// </summary>
        IIsMarkedForBulkTransferAttributeViewModel IsMarkedForBulkTransfer { get; set; }

        string Label { get; set; }

        /// <summary>
        /// Actions run after a value has been written.
        /// </summary>
        IParameterActionViewModel PostEditParameterActions { get; set; }

        /// <summary>
        /// Actions run before an edit starts; see IsPreEditActionExecuted and
        /// IsPreEditActionSuccessfullyExecuted.
        /// </summary>
        IParameterActionViewModel PreEditParameterActions { get; set; }

        IValueAttributeViewModel Value { get; set; }

        /// <summary>
        /// Relations to other parameters that must be written together as one.
        /// </summary>
        IAttributeViewModel WriteAsOneRelations { get; set; }

        IAttributeViewModel Class { get; set; }
        /// <summary>
        /// This will be the union of ParameterIdentifier and UniqueItemIdentifier and Item Valid Mask.
        /// </summary>
        IdedValueItemReferenceIdentifier IdedValueItemReferenceIdentifier { get; }

        /// <summary>
        /// This returns the parameter validity.
        /// </summary>
        bool Validity { get; }

        /// <summary>
        /// This indicates that the source parameters will be displayed.
        /// </summary>
        bool SourceParamVisibility { get; set; }

        /// <summary>
        /// This returns the parameter reference id.
        /// </summary>
        string ParameterReferenceId { get; }

        /// <summary>
        /// Name used to browse for the parameter.
        /// </summary>
        string BrowseName { get; }

        /// <summary>
        /// Controls if the label will be displayed.
        /// </summary>
        bool DisplayLabel { get; set; }

        /// <summary>
        /// This controls if the backing value will be displayed.
        /// </summary>
        bool DisplayValue { get; set; }

        /// <summary>
        /// This controls if the units (if defined) will be displayed.
        /// </summary>
        bool DisplayUnits { get; set; }

        /// <summary>
        /// This controls if the parameter version of the item should be grid format compatible meaning the items have minimal information
        /// specifically the parameter label should not be shown.
        /// </summary>
        bool IsForGrid { get; set; }

        /// <summary>
        /// Attribute that holds the size of the parameter value.
        /// </summary>
        IAttributeViewModel Size { get; }

        /// <summary>
        /// This contains the attribute that defines the way the backing value will be formatted.
        /// </summary>
        IAttributeViewModel ScalingFactor { get; }

        /// <summary>
        /// This indicates that this parameter view model is set up to be used in the write as one control.
        /// In that case the parameter of the write as one controls should be set accordingly and it will
        /// be load, saving and data ready behaviours should be executed accordingly.
        /// </summary>
        bool InWriteAsOneFormat { get; }

        /// <summary>
        /// This indicates if the pre edit action has been executed.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is pre edit action executed; otherwise, <c>false</c>.
        /// </value>
        bool IsPreEditActionExecuted { get; }

        /// <summary>
        /// True only when the pre edit actions ran and succeeded; executed alone does not mean
        /// success.
        /// </summary>
        bool IsPreEditActionSuccessfullyExecuted { get; }

        /// <summary>
        /// Saves the edited value.
        /// </summary>
        ICommand SaveCommand { get; }

        /// <summary>
        /// Runs the pre edit actions before editing.
        /// </summary>
        ICommand InvokePreEditActionCommand { get; }

        /// <summary>
        /// Runs the refresh actions of the parameter.
        /// </summary>
        ICommand InvokeRefreshActionCommand { get; }

        /// <summary>
        /// Runs AssessEditBehavior.
        /// </summary>
        ICommand AssessEditBehaviorCommand { get; }

        /// <summary>
        /// Primary and secondary state shown for the parameter.
        /// </summary>
        IParameterState ParameterStatus { get; }

        /// <summary>
        /// Data for the balloon popup of the parameter.
        /// </summary>
        IBalloonInfoData PopupBalloonInfoData { get; }

        /// <summary>
        /// This method sets the validity of the value input. It will update the backing check.
        /// </summary>
        void SetValueValidity( bool isValid );

        /// <summary>
        /// Decides how editing should proceed for the current state.
        /// </summary>
        void AssessEditBehavior();

        /// <summary>
        /// Updates the source value from the current value.
        /// </summary>
        void UpdateSourceValue();

        /// <summary>
        /// This can be used by the inheriting classes to create a valid task for write and post action execution.
        /// </summary>
        Task InvokeActionsAndWriteAsync( object value );

        /// <summary>
        /// This can be used by the inheriting classes to return a valid task for write and post action execution.
        /// </summary>
        Task WriteValueAndPostEditActionExecutionTask { get; }

        /// <summary>
        /// This task actually performs the write operation. This task returns a status and needs to be overriden
        /// by the inheriting classes as most of the value / backing value computation will also take place in this method.
        /// </summary>
        Task<Status> UpdateValueAsync();
    }
}
