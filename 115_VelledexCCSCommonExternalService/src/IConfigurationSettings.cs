namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for configuration settings 
    /// </summary>
    public interface IConfigurationSettings
    {
        /// <summary>
        /// Gets whether a private thread pool is used.
        /// </summary>
        bool UsePrivateThreadPool { get; }

        /// <summary>
        /// Gets the PollInterval of the InformationModel
        /// </summary>
        uint PollInterval { get; }

        /// <summary>
        /// Gets poll max age interval.
        /// </summary>
        uint PollMaxAge { get; }

        /// <summary>
        /// Gets the dynamic variable max age.
        /// </summary>
        uint DynamicVariableMaxAge { get; }

        /// <summary>
        /// Gets the Device status max age.
        /// </summary>
        uint DeviceStatusMaxAge { get; }

        /// <summary>
        /// Gets the configuration change max age.
        /// </summary>
        uint ConfigurationChangeMaxAge { get; }

        /// <summary>
        /// Gets the PollingResumeDelayTimeout of the InformationModel.
        /// The value in milliseconds that the polling resume operation will be delayed so that the request can be processed.
        /// </summary>
        uint PollingResumeDelayTimeout { get; }

        /// <summary>
        /// Gets the delay in milliseconds the dynamic variable scheduler waits when no poll item is due.
        /// </summary>
        int PollingDelayInMs { get; }

        /// <summary>
        /// Gets the DirectAccessCommPriority of the InformationModel.
        /// </summary>
        uint DirectAccessCommPriority { get; }

        /// <summary>
        /// Gets the MethodBuiltinCommPriority of the InformationModel.
        /// </summary>
        uint MethodBuiltinCommPriority { get; }

        /// <summary>
        /// Gets the DefaultParameterReadPriority of the InformationModel.
        /// </summary>
        uint DefaultParameterReadPriority { get; }

        /// <summary>
        /// Gets the DefaultParameterWritePriority of the InformationModel.
        /// </summary>
        uint DefaultParameterWritePriority { get; }

        /// <summary>
        /// Gets the DynamicParameterReReadCommPriority of the InformationModel.
        /// </summary>
        uint DynamicParameterReReadCommPriority { get; }

        /// <summary>
        /// Gets the DeviceIdentificationCommPriority of the InformationModel.
        /// </summary>
        uint DeviceIdentificationCommPriority { get; }

        /// <summary>
        /// Gets the ParameterSynchronizationCommPriority of the InformationModel.
        /// </summary>
        uint ParameterSynchronizationCommPriority { get; }

        /// <summary>
        /// Gets the ConfigurationChangeCounterCommPriority of the InformationModel.
        /// </summary>
        uint ConfigurationChangeCounterCommPriority { get; }

        /// <summary>
        /// Sets the Poll Interval.
        /// </summary>
        /// <param name="intervalMSec">Poll interval.</param>
        void SetPollInterval(uint intervalMSec);

        /// <summary>
        /// Sets the Poll Max Age.
        /// </summary>
        /// <param name="maxAge">Max age time.</param>
        void SetPollMaxAge(uint maxAge);

        /// <summary>
        /// Sets the Dynamic Variable Max age.
        /// </summary>
        /// <param name="maxAge">Max age.</param>
        void SetDynamicVariableMaxAge(uint maxAge);

        /// <summary>
        /// Sets the Device Status Max Age.
        /// </summary>
        /// <param name="maxAge">Max age time.</param>
        void SetDeviceStatusMaxAge(uint maxAge);

        /// <summary>
        /// Sets the Configuration Change Max Age.
        /// </summary>
        /// <param name="maxAge">Max age time.</param>
        void SetConfigurationChangeMaxAge(uint maxAge);

        /// <summary>
        /// Sets the Poll Resume Delay Timeout.
        /// </summary>
        /// <param name="timeOut">Timeout time.</param>
        void SetPollingResumeDelayTimeout(uint timeOut);

        /// <summary>
        /// Sets the Direct Access Comm Priority.
        /// </summary>
        /// <param name="directAccessCommPriority">Priority.</param>
        void SetDirectAccessCommPriority(uint directAccessCommPriority);

        /// <summary>
        /// Sets the method builtin comm priority.
        /// </summary>
        /// <param name="methodBuiltinCommPriority">Priority.</param>
        void SetMethodBuiltinCommPriority(uint methodBuiltinCommPriority);

        /// <summary>
        /// Set the Default parameter read priority.
        /// </summary>
        /// <param name="defaultParameterReadPriority">Default parameter read priority.</param>
        void SetDefaultParameterReadPriority(uint defaultParameterReadPriority);

        /// <summary>
        /// Sets the default parameter write priority.
        /// </summary>
        /// <param name="defaultParameterWritePriority">Parameter write priority.</param>
        void SetDefaultParameterWritePriority(uint defaultParameterWritePriority);

        /// <summary>
        /// Sets the dynamic parameter re-read comm priority.
        /// </summary>
        /// <param name="dynamicParameterReReadCommPriority">Dynamic Parameter re-read priority.</param>
        void SetDynamicParameterReReadCommPriority(uint dynamicParameterReReadCommPriority);

        /// <summary>
        /// Sets the device identification comm priority.
        /// </summary>
        /// <param name="deviceIdentificationCommPriority">Device identification comm priority.</param>
        void SetDeviceIdentificationCommPriority(uint deviceIdentificationCommPriority);

        /// <summary>
        /// Sets the Parameter synchronization comm priority.
        /// </summary>
        /// <param name="parameterSynchronizationCommPriority">Parameter synchronization comm priority.</param>
        void SetParameterSynchronizationCommPriority(uint parameterSynchronizationCommPriority);

        /// <summary>
        /// Sets the configuration change counter comm priority.
        /// </summary>
        /// <param name="configurationChangeCounterCommPriority">Configuration change counter comm priority.</param>
        void SetConfigurationChangeCounterCommPriority(uint configurationChangeCounterCommPriority);
    }
}
