using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.DeviceUI.UidRenderer.Common;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// The implementation of <see cref="ISimpleValueAttributeViewModel"/>.
    /// </summary>
    /// <seealso cref="Velledex.Utilities.Common.ViewModels.BaseViewModel" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Common.Interfaces.ISimpleValueAttributeViewModel" />
    public class SimpleValueAttributeViewModel : BaseViewModel, ISimpleValueAttributeViewModel
    {
        /// <summary>
        /// The <see cref="ILogger" /> object for logging messages.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IUidParameter _valueParameter;
        private bool _isLocalizing;
        private bool _isLowConfig;
        private IAttributeDataQuality _dataQuality;
        private object _data;
        private Velledex.CCS.Common.Status.Status _status;
        private bool _isError;

        /// <summary>
        /// Gets the AttributeDataQuality object of the attribute. The object may contain the warning or error
        /// messages that need to be displayed.
        /// </summary>
        /// <value>
        /// The data quality.
        /// </value>
        public IAttributeDataQuality DataQuality
        {
            get { return _dataQuality; }
            set { RaiseAndSetIfChanged("DataQuality", ref _dataQuality, value); }
        }

        /// <summary>
        /// Gets the data value of the attribute.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public object Data
        {
            get { return _data; }
            set { RaiseAndSetIfChanged("Data", ref _data, value); }
        }

        /// <summary>
        /// Gets the status of the most recent value.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public Velledex.CCS.Common.Status.Status Status
        {
            get { return _status; }
            // Assigned without a change notification, unlike Data and DataQuality.
            private set {  _status = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this object has an error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this object is an error; otherwise, <c>false</c>.
        /// </value>
        public bool IsError
        {
            get { return _isError; }
            // Assigned without a change notification, so bound views do not see the change on
            // their own.
            private set { _isError = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleValueAttributeViewModel"/> class.
        /// </summary>
        /// <param name="uidParameter">The UID parameter.</param>
        /// <param name="logger">The logger.</param>
        public SimpleValueAttributeViewModel(IUidParameter uidParameter, ILogger logger)
        {
            _logger = logger;
            // Quality starts as an empty view model so that SetQuality and IsError in ExtractData
            // always have an object to work on.
            DataQuality = new AttributeDataQualityViewModel();
            _isLocalizing = false;
            _isLowConfig = false;
            _valueParameter = uidParameter;
        }

        /// <summary>
        /// Gets the data asynchronously.
        /// </summary>
        /// <returns>The status of the result of getting the data.</returns>
        public Task<Velledex.CCS.Common.Status.Status> GetDataAsync()
        {
            // The read is synchronous; the result is wrapped in a completed task to fit the
            // asynchronous interface.
            var valueDataResult = _valueParameter.GetValue();

            // On failure, or when the result holds no Value, the shown data stays as it was and
            // only the status is returned.
            if (valueDataResult.Status.IsSuccessful)
            {
                if (valueDataResult.Data is Value)
                {
                    ExtractData((Value)valueDataResult.Data);
                }
            }

            return Task.FromResult(valueDataResult.Status);
        }

        /// <summary>
        /// Extract the data value and status of the attribute. The status of the attribute may
        /// show the error/warning messages and the status codes. Inspect the status code to determine
        /// the type of the message.
        /// </summary>
        /// <param name="dataValue">The data value.</param>
        protected void ExtractData(object dataValue)
        {
            Velledex.CCS.Common.Status.Status dataStatus = null;
            // A fresh placeholder object, not null, becomes Data when the read throws before
            // value.Data is taken.
            object objectData = new object();

            // The localizing and low configuration flags are cleared before each read, so they
            // only reflect the status codes found in this value.
            _isLocalizing = false;
            _isLowConfig = false;

            try
            {
                var value = dataValue as Value;

                if (value != null)
                {
                    objectData = value.Data;

                    // AdditionalInformation may hold either nested data quality or a status, so
                    // both casts are tried and at most one of them matches.
                    var dataQuality = value.Quality.AdditionalInformation as Velledex.CCS.Common.Data.ValueData.DataQuality;
                    if (dataQuality != null)
                    {
                        CheckDataQuality(dataQuality);
                    }

                    dataStatus = value.Quality.AdditionalInformation as Velledex.CCS.Common.Status.Status;
                    if (dataStatus != null)
                    {
                        CheckStatusCode(dataStatus);
                    }

                    // This runs after the status checks, so the flags are final before the error
                    // state is decided below.
                    DataQuality.SetQuality(value.Quality);

                    // Localization and low configuration both count as no error, so quality errors
                    // are ignored in these states; only low configuration also blanks the value
                    // shown.
                    if (_isLocalizing || _isLowConfig)
                    {
                        if (_isLowConfig)
                        {
                            objectData = null;
                        }

                        SetIsError(false);
                    }
                    else
                    {
                        SetIsError(DataQuality.IsError());
                    }
                }
                else
                {
                    // Anything that is not a Value is shown as given, with quality and error state
                    // left as they were.
                    objectData = dataValue;
                }
            }
            catch (Exception e)
            {
                SetIsError(true);
                var logEntry = new Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry.GraphLogEntry("Exception encountered while extracting data of the Value attribute", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                Logger.Log(logEntry);
            }

            Data = objectData;
        }

        private void CheckStatusCode(Velledex.CCS.Common.Status.Status status)
        {
            if ((status as Velledex.CCS.Common.Status.Status) != null)
            {
                // The cast yields null when StatusData is not a boxed ConfigurationStatusCode, so
                // any other status data sets neither flag.
                if ((status.StatusData as ConfigurationStatusCode?) == ConfigurationStatusCode.LowConfiguration)
                {
                    _isLowConfig = true;
                }
                else if ((status.StatusData as ConfigurationStatusCode?) == ConfigurationStatusCode.LocalizationFailed)
                {
                    _isLocalizing = true;
                }
            }
        }

        private void CheckDataQuality(Velledex.CCS.Common.Data.ValueData.DataQuality dataQuality)
        {
            Velledex.CCS.Common.Status.Status status = null;

            // Data quality can nest further data quality in AdditionalInformation; this walks the
            // chain depth first so that a status at any level is checked.
            if (dataQuality.AdditionalInformation is Velledex.CCS.Common.Data.ValueData.DataQuality)
            {
                CheckDataQuality(dataQuality.AdditionalInformation as Velledex.CCS.Common.Data.ValueData.DataQuality);
            }

            // A status sitting next to nested quality is still checked, after the inner levels
            // have been.
            status = dataQuality.AdditionalInformation as Velledex.CCS.Common.Status.Status;

            if (status != null)
            {
                CheckStatusCode(status);
            }
        }

        /// <summary>
        /// Set the IsError's value.
        /// </summary>
        /// <param name="isError">if set to <c>true</c> [is error].</param>
        public void SetIsError(bool isError)
        {
            IsError = isError;
        }
    }
}
