using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.Compare.Common.Data;
using Velledex.DeviceUI.Compare.Common.LogEntry;
using Velledex.DeviceUI.Compare.Common.ViewModels;
using Velledex.DeviceUI.Compare.Implementation.Models;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.Compare.Common.LanguageResource;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Protocol = Velledex.Utilities.Common.Protocol;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    /// <summary>
    /// Represents a single parameter that is compared between two devices or configurations.
    /// </summary>
    public partial class ParameterCompareViewModel : CompareViewModel, IParameterCompareViewModel, IParameterValueChangeNotificationCallback, IDynamicItem
    {
        #region member variables

        /// <summary>
        /// The reference ID used to create the UidModel and Parameter.
        /// </summary>
        private readonly IUidBase uidBase;

        /// <summary>
        /// UID model info used to create the left parameter from the reference id.
        /// </summary>
        private readonly UidModelInfo leftModelInfo;

        /// <summary>
        /// Parameter model of the right device.
        /// </summary>
        private IParameterBase rightParameter;

        /// <summary>
        /// Right view model info used to create the UidModel and Parameter.
        /// </summary>
        private readonly ViewModelInfo rightViewModelInfo;

        /// <summary>
        /// Flag indicating if left parameter is bit enumerated.
        /// </summary>
        private bool isLeftParamBitEnumerated;

        /// <summary>
        /// Synchronization object.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// Notifies the parent CompareContainerViewModel when IsLeftEqualToRight has changed.
        /// </summary>
        private readonly ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification;

        /// <summary>
        /// retrieves all localized text for parameters.
        /// </summary>
        private readonly IParameterCompareLabelProvider parameterLabelProvider;

        /// <summary>
        /// contains information about a uidcontainermodel
        /// </summary>
        private readonly IUidContainerModel containerModel;

        #endregion

        #region properties

        #region IParameterCompareViewModel

        /// <summary>
        /// Item view model on the left side of the compare view.
        /// </summary>
        private IItemViewModel left;

        /// <summary>
        /// Left item view model of a compare item.
        /// </summary>
        public IItemViewModel LeftParameter
        {
            get => left;
            private set
            {
                left = value;
                OnPropertyChanged(nameof(LeftParameter));
            }
        }

        /// <summary>
        /// Item view model on the right side of the compare view.
        /// </summary>
        private IItemViewModel right;

        /// <summary>
        /// Right item view model of a compare item.
        /// </summary>
        public IItemViewModel RightParameter
        {
            get => right;
            private set
            {
                right = value;
                OnPropertyChanged(nameof(RightParameter));
            }
        }

        /// <summary>
        /// holds the value for the copy to left command
        /// </summary>
        private ICommand copyToLeftCommand;

        /// <summary>
        /// Button command for copying/updating the left 
        /// paramter with the right parameter's value.
        /// </summary>
        public ICommand CopyToLeftCommand
        {
            get => copyToLeftCommand;
            set
            {
                copyToLeftCommand = value;
                OnPropertyChanged(nameof(CopyToLeftCommand));
            }
        }

        /// <summary>
        /// holds the value for the copy to right command
        /// </summary>
        private ICommand copyToRightCommand;

        /// <summary>
        /// Button command for copying/updating the right 
        /// paramter with the left parameter's value.
        /// </summary>
        public ICommand CopyToRightCommand
        {
            get => copyToRightCommand;
            set
            {
                copyToRightCommand = value;
                OnPropertyChanged(nameof(CopyToRightCommand));
            }
        }

        /// <summary>
        /// holds the value for the copy to left tooltip
        /// </summary>
        private string copyToLeftButtonTooltip;

        /// <summary>
        /// Copy to left button tooltip display string
        /// </summary>
        public string CopyToLeftButtonTooltip
        {
            get => copyToLeftButtonTooltip;
            private set
            {
                copyToLeftButtonTooltip = value;
                OnPropertyChanged(nameof(CopyToLeftButtonTooltip));
            }
        }

        /// <summary>
        /// holds the value for the copy to right tooltip
        /// </summary>
        private string copyToRightButtonTooltip;

        /// <summary>
        /// Copy to right button tooltip display string
        /// </summary>
        public string CopyToRightButtonTooltip
        {
            get => copyToRightButtonTooltip;
            private set
            {
                copyToRightButtonTooltip = value;
                OnPropertyChanged(nameof(CopyToRightButtonTooltip));
            }
        }

        /// <summary>
        /// Flag indicating if parameter is factory protected.
        /// </summary>
        private bool isParameterFactoryProtected;

        /// <summary>
        /// holds the value of whether the parameter is factory protected
        /// </summary>
        public bool IsParameterFactoryProtected
        {
            get => isParameterFactoryProtected;
            set => isParameterFactoryProtected = value;
        }

        #endregion

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterCompareViewModel"/> class.
        /// </summary>
        /// <param name="leftModelInfo">UID model info that is used to create a UID model for the left device.</param>
        /// <param name="rightViewModelInfo">View Model Info.</param>
        /// <param name="compareItemEqualityChangeNotification">Interface reference to notify the container whether or not the item is equal.</param>
        /// <param name="logger">Logger implementing the ILogger interface.</param>
        /// <param name="compareRendererBehavior">Compare Renderer Behavior notifying compare items of common UI elements or actions.</param>
        /// <param name="parameterLabelProvider">retrieves all localized text for parameters.</param>
        /// <param name="containerModel">contains information about a uidcontainermodel</param>
        public ParameterCompareViewModel(UidModelInfo leftModelInfo, ViewModelInfo rightViewModelInfo, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification, 
            ILogger logger, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider, IUidContainerModel containerModel)
            : base(compareRendererBehavior, logger)
        {
            if (leftModelInfo == null)
            {
                throw new ArgumentNullException(nameof(leftModelInfo));
            }
            else if (rightViewModelInfo == null)
            {
                throw new ArgumentNullException(nameof(rightViewModelInfo));
            }
            else if (compareItemEqualityChangeNotification == null)
            {
                throw new ArgumentNullException(nameof(compareItemEqualityChangeNotification));
            }

            this.uidBase = leftModelInfo.Uid;
            this.leftModelInfo = leftModelInfo;
            this.rightViewModelInfo = rightViewModelInfo;

            this.compareItemEqualityChangeNotification = compareItemEqualityChangeNotification;

            isLeftParamBitEnumerated = false;
            // Starts as equal so the parent does not count this item as a difference before any
            // comparison has run.
            IsLeftEqualToRight = true;

            CopyToLeftButtonTooltip = DeviceScreenCompareResource.CopyToLeftTooltip;
            CopyToRightButtonTooltip = DeviceScreenCompareResource.CopyToRightTooltip;

            // Both commands only start a background task and return at once, so the button handler
            // does not wait for the device write.
            CopyToLeftCommand = new CommonAsyncCommand(CopyValueLeft);
            CopyToRightCommand = new CommonAsyncCommand(CopyValueRight);

            this.parameterLabelProvider = parameterLabelProvider;
            this.containerModel = containerModel;
        }

        #endregion

        #region methods

        #region public

        /// <summary>
        /// Copies live value from the current device to the reference device.
        /// </summary>
        /// <returns>Task that represents the writing values to the reference device from current device.</returns>
        public override async Task CopyToLeftAsync()
        {
            await CopyValueAsync(RightParameter, LeftParameter as IParameterViewModel);
        }

        /// <summary>
        /// Copies live value from the reference device to the current device.
        /// </summary>
        /// <returns>Task that represents the writing values to the current device from the reference device.</returns>
        public override async Task CopyToRightAsync()
        {
            await CopyValueAsync(LeftParameter, RightParameter as IParameterViewModel);
        }

        /// <summary>
        /// Initializes the UID models and parameters that are needed for the comparison.
        /// </summary>
        /// <returns>The status of the operation.</returns>
        public override async Task<Status> InitializeDataAsync()
        {
            try
            {
                await InitializeLeftParameterAsync();
            }
            catch (Exception e)
            {
                Logger.Log(new CompareParameterLogEntry($"Exception occurred while initializing data for {uidBase.GetType().Name}.\nException: {e}", TraceEventType.Error));
            }

            return new Status();
        }

        #endregion


        #region protected

        /// <summary>
        /// Starts copying the right parameter value to the left parameter.
        /// </summary>
        /// <param name="parameter">Represents an object that is passed to command.</param>
        private void CopyValueLeft(object parameter)
        {
            // The copy runs on a thread-pool task and is not awaited, so a slow device write does
            // not block the UI thread that invokes the command.
            _ = Task.Run(async () => await CopyToLeftAsync());
        }

        /// <summary>
        /// Starts copying the left parameter value to the right parameter.
        /// </summary>
        /// <param name="parameter">Represents an object that is passed to command.</param>
        private void CopyValueRight(object parameter)
        {
            _ = Task.Run(async () => await CopyToRightAsync());
        }

        /// <summary>
        /// Creates the left item view model, initializes it and sets its label.
        /// </summary>
        /// <returns>Task that represents the initialization of the left parameter.</returns>
        private async Task InitializeLeftParameterAsync()
        {
            if (LeftParameter == null)
            {
                // The left view model is created only once; if this method runs again, the
                // existing instance and its subscriptions are kept.
                LeftParameter = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(uidBase);
            }

            // This cast requires the factory to return an IParameterViewModel; any other item type
            // throws here, and InitializeDataAsync catches and logs it.
            string leftLabel = ((IParameterViewModel)LeftParameter).Label;

            if (string.IsNullOrEmpty(leftLabel))
            {
                // The provider is used only when the view model has no label of its own. Its cast
                // requires uidBase to be an IUidParameter.
                leftLabel = parameterLabelProvider.Get(containerModel, (IUidParameter)uidBase);
            }

            Label = leftLabel;

            if (LeftParameter != null)
            {
                ((IParameterViewModel)LeftParameter).ParameterChangeNotificationCallback = this;

                // Read-only and write-as-one flags come only from the content info; without it the
                // view model keeps its own defaults.
                if (leftModelInfo != null && leftModelInfo.UidContentInfo != null)
                {
                    LeftParameter.IsReadOnly = leftModelInfo.UidContentInfo.IsReadOnly;
                    LeftParameter.IsWriteAsOnePopupAllowed = leftModelInfo.UidContentInfo.IsWriteAsOnePopoutAllowed;
                }
            }

            //initiate data
            if (LeftParameter is IItemViewModelDataInitialization itemViewModelDataPopulation)
            {
                await itemViewModelDataPopulation.InitializeDataAsync();
            }

            IParameterViewModel parameterViewModel = LeftParameter as IParameterViewModel;
            // Compare rows are never used for bulk edit.
            parameterViewModel.IsForBulkEdit = false;

            // The flag is set only when the attribute holds a bool. Null or any other type leaves
            // the previous value in place.
            if (parameterViewModel.IsFactoryProtectedVariable.Data is bool isFactoryProtected)
            {
                IsParameterFactoryProtected = isFactoryProtected;
            }
        }

        /// <summary>
        /// Creates the right parameter model based on the reference identifier of the left parameter.
        /// </summary>
        /// <returns>The IDed item id of the parameter.</returns>
        private uint GetRightParameterModel()
        {
            // Zero is returned whenever no IDed item id applies: no reference id, no IDed
            // reference, non-bit-enumerated items, or an exception.
            uint iDedItemId = 0;

            try
            {
                IParameterViewModel parameter = (IParameterViewModel)LeftParameter;
                string uidRef = parameter?.ParameterReferenceId;

                if (string.IsNullOrEmpty(uidRef) || parameter.IdedValueItemReferenceIdentifier == null)
                {
                    return iDedItemId;
                }

                List<ReferenceIdentifierElement> elements = parameter.IdedValueItemReferenceIdentifier.ValueAccessKey.KeyElements.ToList();
                // Only the last key element decides whether the item is bit enumerated.
                ReferenceIdentifierElement iDedItemElement = elements.LastOrDefault();
                bool isBitEnumerated = iDedItemElement != null && iDedItemElement.ItemType == ItemTypeEnum.Bit;

                // Under HART the bit item is addressed by the reference string itself. Other
                // protocols use the key elements.
                if (rightViewModelInfo.ParameterModelProvider.DeviceProtocol == Protocol.HART)
                {
                    if (isBitEnumerated)
                    {
                        // The text after the last dot is the item id, and the text before it is
                        // the parent reference. For example, "P.Q.7" gives parent "P.Q" and id 7.
                        // A non-numeric tail makes Convert throw, which is logged below, and 0 is
                        // returned.
                        var index = uidRef.LastIndexOf('.');
                        var UidRefString = uidRef.Remove(index);   // UidRef without IdedItemId
                        iDedItemId = Convert.ToUInt32(uidRef.Remove(0, index + 1));   // IdedItemId without UidRef

                        rightParameter = rightViewModelInfo.ParameterModelProvider.GetParameter(UidRefString);
                        return iDedItemId;
                    }

                    rightParameter = rightViewModelInfo.ParameterModelProvider.GetParameter(parameter.IdedValueItemReferenceIdentifier);
                }
                else
                {
                    if (isBitEnumerated)
                    {
                        // Only this path sets the flag, so a HART bit item is never compared by
                        // enum index in CompareValuesAsync.
                        isLeftParamBitEnumerated = true;

                        // The right parameter is looked up by the first key element's ItemId
                        // written as text, not by the full reference identifier.
                        ReferenceIdentifierElement bitElement = elements.FirstOrDefault();
                        if (bitElement != null)
                        {
                            rightParameter = rightViewModelInfo.ParameterModelProvider.GetParameter(bitElement.ItemId.ToString());
                        }

                        // The last element supplies the bit item id returned to the caller.
                        iDedItemId = iDedItemElement.ItemId;
                        return iDedItemId;
                    }

                    rightParameter = rightViewModelInfo.ParameterModelProvider.GetParameter(parameter.IdedValueItemReferenceIdentifier);
                }

                // Validity is read from the RightParameter view model. When it is false, the right
                // model is dropped and logged. A missing validity value keeps the model.
                if (rightParameter != null)
                {
                    bool? validity = ((IParameterViewModel)RightParameter)?.Validity;

                    if (validity.HasValue && !validity.Value)
                    {
                        Logger.Log(new CompareLogEntry($"GetRightParameterModel: Validity is FALSE, BrowseName={((IBaseNode)rightParameter).BrowseName}\nBrowsePath={((IBaseNode)rightParameter).BrowsePath}", TraceEventType.Information));
                        rightParameter = null;
                    }
                }
            }
            catch (Exception exception)
            {
                CompareLogEntry logEntry = new CompareLogEntry("An exception occurred on GetRightParameterModel", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }

            return iDedItemId;
        }

        /// <summary>
        /// Compares the values of from the left device to the reference device.
        /// </summary>
        /// <returns>True if left live value is equal to right's live value, false otherwise.</returns>
        public override Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync()
        {
            CompareSingleResult<ICompareEqualityResult> result = null;
            try
            {
                Value leftValue = null;
                Value rightValue = null;
                object leftObjectValue = null;
                object rightObjectValue = null;
                object leftArithmeticValue = null;
                object rightArithmeticValue = null;
                uint leftEnumIndex = 0;
                uint rightEnumIndex = 0;
                string leftStringValue = string.Empty;
                string rightStringValue = string.Empty;

                // When either side is missing, no value is read. This pass only tries to resolve
                // the right model, and the decision chain below runs with all locals at their
                // defaults.
                if (LeftParameter == null || RightParameter == null)
                {
                    if (uidBase == null)
                    {
                        IsLeftEqualToRight = false;
                    }

                    GetRightParameterModel();
                }
                else
                {
                    if (LeftParameter is EmptyParameterViewModel)
                    {
                        IsLeftEqualToRight = false;
                    }
                    else
                    {
                        object leftData = ((IAttributeViewModel)((IParameterViewModel)LeftParameter).Value).Data;

                        if (leftData is Value leftDataValue)
                        {
                            leftValue = leftDataValue;

                            // Unusable quality marks the item equal here. The decision chain below
                            // can still overwrite that result.
                            if (!leftValue.Quality.IsUsable)
                            {
                                IsLeftEqualToRight = true;
                            }
                        }
                        else if (LeftParameter is IBitEnumeratedParameter)
                        {
                            // The left side is reduced to 0 or 1 by testing the display bit, as
                            // the right side is.
                            leftEnumIndex = GetBitEnumeratedIndex(LeftParameter, leftData);
                        }
                        else if (LeftParameter is IEnumeratedParameterViewModel enumeratedParameterViewModel)
                        {
                            leftEnumIndex = GetEnumeratedValue(enumeratedParameterViewModel.EnumeratedItemValue);
                        }
                        else if (LeftParameter is IBitParameterViewModel || LeftParameter is IIndexParameterViewModel)
                        {
                            leftEnumIndex = Convert.ToUInt32(leftData);
                        }
                        else if (LeftParameter is IArithmeticParameterViewModel)
                        {
                            leftArithmeticValue = leftData;
                        }
                        else if (LeftParameter is IStringParameterViewModel)
                        {
                            object leftStringAttribute = leftData;

                            if (leftStringAttribute is byte[] leftBytes)
                            {
                                // Byte strings are decoded with the system's default ANSI code
                                // page, so both sides must be decoded the same way to compare
                                // equal.
                                leftStringAttribute = System.Text.Encoding.Default.GetString(leftBytes);
                            }

                            leftStringValue = leftStringAttribute.ToString();
                        }
                        else
                        {
                            leftObjectValue = leftData;
                        }
                    }

                    if (RightParameter is EmptyParameterViewModel)
                    {
                        IsLeftEqualToRight = false;
                    }
                    else
                    {
                        object rightData = ((IAttributeViewModel)((IParameterViewModel)RightParameter).Value).Data;

                        if (rightData is Value rightDataValue)
                        {
                            rightValue = rightDataValue;

                            if (!rightValue.Quality.IsUsable)
                            {
                                IsLeftEqualToRight = true;
                            }
                        }
                        else if (RightParameter is IBitEnumeratedParameter rightBitEnumeratedParameter)
                        {
                            // The right side is reduced to 0 or 1 by testing the display bit. For
                            // example, bits 0b0110 with DisplayBit 0b0100 give index 1, and with
                            // DisplayBit 0b0001 they give 0.
                            uint rightBits = Convert.ToUInt32(rightData);
                            uint displayBitValue = (uint)rightBitEnumeratedParameter.DisplayBit;

                            if ((rightBits & displayBitValue) != 0)
                            {
                                rightEnumIndex = 1;
                            }
                        }
                        else if (RightParameter is IEnumeratedParameterViewModel enumRight)
                        {
                            rightEnumIndex = GetEnumeratedValue(enumRight.EnumeratedItemValue);
                        }
                        else if (RightParameter is IBitParameterViewModel || RightParameter is IIndexParameterViewModel)
                        {
                            rightEnumIndex = Convert.ToUInt32(rightData);
                        }
                        else if (RightParameter is IArithmeticParameterViewModel)
                        {
                            rightArithmeticValue = rightData;
                        }
                        else if (RightParameter is IStringParameterViewModel)
                        {
                            object rightStringAttribute = rightData;

                            if (rightStringAttribute is byte[] rightBytes)
                            {
                                rightStringAttribute = System.Text.Encoding.Default.GetString(rightBytes);
                            }

                            // A null right value yields a null string. The string comparison below
                            // then returns false unless that path never runs.
                            rightStringValue = rightStringAttribute?.ToString();
                        }
                        else
                        {
                            rightObjectValue = rightData;
                        }
                    }
                }

                // Order matters. Plain objects are compared first, then arithmetic values,
                // strings, Value instances, and finally enum indexes. Only the first branch whose
                // inputs are present decides.
                if (leftObjectValue != null && rightObjectValue != null)
                {
                    IsLeftEqualToRight = leftObjectValue.Equals(rightObjectValue);
                }
                else if (leftArithmeticValue != null && rightArithmeticValue != null)
                {
                    IsLeftEqualToRight = leftArithmeticValue.Equals(rightArithmeticValue);
                }
                else if (LeftParameter is IStringParameterViewModel && RightParameter is IStringParameterViewModel)
                {
                    IsLeftEqualToRight = leftStringValue.Equals(rightStringValue);
                }
                else if (leftValue != null && rightValue != null)
                {
                    // Bit-enumerated items compare the display-bit results of both payloads
                    // rather than the Value payloads themselves.
                    if (isLeftParamBitEnumerated)
                    {
                        leftEnumIndex = GetBitEnumeratedIndex(LeftParameter, leftValue.Data);
                        rightEnumIndex = GetBitEnumeratedIndex(RightParameter, rightValue.Data);
                        IsLeftEqualToRight = leftEnumIndex == rightEnumIndex;
                    }
                    else
                    {
                        CompareValue(leftValue, rightValue);
                    }
                }
                else
                {
                    // This also catches the case where nothing was read. Both indexes are then 0,
                    // which compares as equal.
                    IsLeftEqualToRight = leftEnumIndex == rightEnumIndex;
                }

                // A parameter has no child items, so the equality result carries an empty list.
                result = new CompareSingleResult<ICompareEqualityResult>(new Status(null, StatusType.Information, true), new CompareEqualityResult(IsLeftEqualToRight, new List<ICompareViewModel>()));
            }
            catch (Exception exception)
            {
                CompareParameterLogEntry logEntry = new CompareParameterLogEntry("An exception occurred while processing Parameter BeginCompareValue!", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);

                IsLeftEqualToRight = false;
                // On failure the item is marked unequal and the result carries no payload.
                result = new CompareSingleResult<ICompareEqualityResult>(new Status(null, StatusType.Information, false), null);
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Reduces bit-enumerated data to 0 or 1 using the display bit of the parameter.
        /// </summary>
        /// <param name="parameter">The item view model the data belongs to.</param>
        /// <param name="data">The raw data.</param>
        /// <returns>1 if the display bit is set, 0 if not; the raw data as uint for other items.</returns>
        private static uint GetBitEnumeratedIndex(IItemViewModel parameter, object data)
        {
            uint bits = Convert.ToUInt32(data);

            if (parameter is IBitEnumeratedParameter bitEnumeratedParameter)
            {
                return (bits & (uint)bitEnumeratedParameter.DisplayBit) != 0 ? 1u : 0u;
            }

            return bits;
        }

        /// <summary>
        /// Compares a value with another value.
        /// </summary>
        /// <param name="leftValue">The left hand side value.</param>
        /// <param name="rightValue">the right hand side value.</param>
        private void CompareValue(Value leftValue, Value rightValue)
        {
            // A null Data throws here. CompareValuesAsync catches it and marks the item unequal.
            Type leftType = leftValue.Data.GetType();
            Type rightType = rightValue.Data.GetType();

            if (leftType == rightType)
            {
                // Arrays are compared element by element because Equals on arrays only checks
                // reference identity.
                if (leftValue.Data is byte[])
                {
                    IsLeftEqualToRight = CompareByteArrays(leftValue.Data as byte[], rightValue.Data as byte[]);
                    return;
                }

                IsLeftEqualToRight = leftValue.Data.Equals(rightValue.Data);
            }
            else if (leftValue.Data is ulong && rightValue.Data is uint)
            {
                object convertedRight = CommonConverter.ConvertToTargetType(rightValue, leftType);
                IsLeftEqualToRight = leftValue.Data.Equals(convertedRight);
            }
            else if (rightValue.Data is ulong && leftValue.Data is uint)
            {
                object convertedLeft = CommonConverter.ConvertToTargetType(leftValue, rightType);
                IsLeftEqualToRight = rightValue.Data.Equals(convertedLeft);
            }
        }

        /// <summary>
        /// Compares the byte arrays left and right.
        /// </summary>
        /// <param name="left">A byte array.</param>
        /// <param name="right">A byte array.</param>
        /// <returns>True if are equal, false otherwise.</returns>
        private bool CompareByteArrays(byte[] left, byte[] right)
        {
            int index = 0;

            while (true)
            {
                // Arrays of different lengths are always unequal. Equal-length empty arrays return
                // true on the first pass.
                if (left.Length != right.Length)
                {
                    break;
                }

                if (index >= left.Length)
                {
                    return true;
                }

                if (left[index] == right[index])
                {
                    index++;
                    continue;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Converts from DataQuality to ParameterDataQuality.
        /// </summary>
        ///<param name="dataQuality">status data of DataQuality</param>
        private ParameterDataQuality GetDataQuality(DataQuality dataQuality)
        {
            ParameterDataQuality local = null;

            // Nested DataQuality values are unwrapped recursively until a Status is found. Any
            // other AdditionalInformation yields null.
            switch (dataQuality.AdditionalInformation)
            {
                case DataQuality dataQualityParam:
                    local = GetDataQuality(dataQualityParam);
                    break;
                case Status statusParam:
                    local = GetDataQuality(statusParam);
                    break;
            }

            return local;
        }

        /// <summary>
        /// Converts from Status to ParameterDataQuality.
        /// </summary>
        ///<param name="status">status data of DataQuality</param>
        private ParameterDataQuality GetDataQuality(Status status)
        {
            ParameterDataQuality returnValue = new ParameterDataQuality();
            // A null status gives a quality with default flags rather than null.
            if (status is null)
            {
                return returnValue;
            }

            if (status.StatusData is ConfigurationStatusCode configStatusData)
            {
                switch (configStatusData)
                {
                    case ConfigurationStatusCode.WrittenInNVRAMButLocalValueFieldNotUpdated:
                        returnValue.IsVariableLocal = true;
                        break;
                    case ConfigurationStatusCode.NoReadHandlingResultsShowingDataIsVariableLocal:
                        returnValue.NoReadHandling = true;
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Unsubscribes and disposes the left and right parameters.
        /// </summary>
        /// <returns>Task that represents the disposal of the parameters.</returns>
        private async Task DisposeParametersAsync()
        {
            // Subscriptions are removed before the view models are disposed, so no update arrives
            // on a disposed item.
            await UnsubscribeAsync();

            if (LeftParameter != null)
            {
                LeftParameter.Dispose();
            }
            if (RightParameter != null)
            {
                RightParameter.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Initiates all subscriptions that is needed for the left and right parameters.
        /// </summary>
        /// <returns>The status of the operation.</returns>
        public override async Task<Status> InitiateSubscriptionAsync()
        {
            Status success = new Status();

            try
            {
                if (LeftParameter != null)
                {
                    ((IParameterViewModel)LeftParameter).ParameterChangeNotificationCallback = this;
                    // The status returned is the last one awaited, so a right-side result replaces
                    // the left-side one.
                    success = await ((ISubscribable)LeftParameter).InitiateSubscriptionAsync().ConfigureAwait(false);
                }

                if (RightParameter != null)
                {
                    success = await ((ISubscribable)RightParameter).InitiateSubscriptionAsync().ConfigureAwait(false);
                }

                OnPropertyChanged(nameof(rightParameter));
                OnPropertyChanged(nameof(LeftParameter));
            }
            catch (Exception e)
            {
                Logger.Log(new CompareLogEntry($"InitiateSubscriptionAsync failed for {uidBase.GetType().Name}. Exception: {e}", TraceEventType.Error));
            }

            return success;
        }

        /// <summary>
        /// Unsubscribes all subscriptions that was created by this object.
        /// </summary>
        /// <returns>The status of the operation.</returns>
        public override async Task<Status> UnsubscribeAsync()
        {
            Status success = new Status();

            try
            {
                if (LeftParameter != null)
                {
                    success = await ((ISubscribable)LeftParameter).UnsubscribeAsync().ConfigureAwait(false);
                }

                if (RightParameter != null)
                {
                    success = await ((ISubscribable)RightParameter).UnsubscribeAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.Log(new CompareLogEntry($"UnsubscribeAsync failed for {uidBase.GetType().Name}. Exception: {e}", TraceEventType.Error));
            }

            return success;
        }

        #region IParameterValueChangeNotification

        /// <summary>
        /// Notification that the value of a parameter has changed.
        /// </summary>
        public void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
        {
            // Once the item has settled into Equal, Unequal or Error, value changes no longer
            // trigger a new comparison.
            switch (State)
            {
                case ItemState.Equal:
                case ItemState.Unequal:
                case ItemState.Error:
                    return;
            }

            // The comparison and the parent notification run off the calling thread, in that
            // order, so the parent sees the updated IsLeftEqualToRight.
            _ = Task.Run(async () =>
            {
                await CompareValuesAsync();
                this.compareItemEqualityChangeNotification?.OnNotifyItemEqualityChange(this, isEditInProgress);
            });
        }
        #endregion

        #region UidContainerViewModel

        /// <summary>
        /// Notifies the container view model of a new Error State for the  container view model.
        /// </summary>
        /// <param name="errorStates">The list of all error states for this child item.</param>
        /// <param name="s">the child item view model that called this method.</param>
        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
        {
            ICompareViewModel compare = s as ICompareViewModel;
            if (compare is null)
            {
                // Only compare items may report errors to this view model. Any other sender
                // throws.
                throw new System.ArgumentException("s is not of type of ICompareViewModel!");
            }

            var errorString = new StringBuilder();
            errorString.Append($"\"{Label}\" CompareParameter was notified with an error. Will bubble up error through callback.\n" +
                $"Compare Item: {compare.Label}" +
                $"\nIsLeftEqualToRight: {compare.IsLeftEqualToRight}" +
                $"\nIndex: {compare.Index}");

            if (errorStates != null)
            {
                errorString.Append($"\nErrorStates: \n\n");
                foreach (var error in errorStates.ToList())
                {
                    errorString.Append($"\n{error}");
                }
            }

            var logEntry = new CompareParameterLogEntry(errorString.ToString(), new List<string> { "OnErrorNotify" }, TraceEventType.Error);
            Logger.Log(logEntry);
        }
        #endregion

        /// <summary>
        /// Refreshes the state.
        /// </summary>
        public void RefreshState()
        {
            if (LeftParameter is IDynamicItem leftDynamicItem)
            {
                leftDynamicItem.RefreshState();
            }

            if (RightParameter is IDynamicItem rightDynamicItem)
            {
                rightDynamicItem.RefreshState();
            }
        }

        /// <summary>
        /// Resets the state, error state and equality.
        /// </summary>
        public void ResetFlags()
        {
            if (LeftParameter is IDynamicItem leftDynamicItem)
            {
                leftDynamicItem.ResetFlags();
            }

            if (RightParameter is IDynamicItem rightDynamicItem)
            {
                rightDynamicItem.ResetFlags();
            }
        }

        #region IDisposable
        /// <summary>
        /// A flag to track whether it has been disposed or not.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Overridden dispose method for freeing unmanaged resources.
        /// </summary>
        /// <param name="disposing">Indicates if dispose was called explicitly(true) or from destructor(false).</param>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            else if (disposing)
            {
                try
                {
                    // Parameter disposal is started but not awaited, so Dispose returns before
                    // unsubscription finishes. An exception inside that task does not reach this
                    // catch.
                    Task.Run(async () => await DisposeParametersAsync()).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.Log(new CompareParameterLogEntry($"[{this.GetType().Name}] An exception occurred while attempting to dispose compare parameter. Exception: {e}.", TraceEventType.Error));
                }
            }
            // The object is marked disposed even when disposing is false, so a later explicit call
            // does nothing.
            isDisposed = true;

            base.Dispose(disposing);
        }
        #endregion
        #endregion

    }
}
