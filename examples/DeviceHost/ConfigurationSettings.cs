/*
 * Holds the host's tuning values as settable properties with built-in defaults. A string
 * dictionary given to the constructor can override any of them by property name, through
 * reflection. The Set methods write the same properties, so a value can still change after
 * construction. Nothing here checks ranges or keeps the times and priorities consistent with each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// The host's configuration settings: the defaults below, each replaced by the attribute of the same name on the
    /// settings file's ConfigurationSettings element. Times are milliseconds; a lower priority number goes first.
    /// </summary>
    public class ConfigurationSettings : IConfigurationSettings
    {
        /// <summary>
        /// The entries are applied one at a time. An unknown key or an unparsable value throws and
        /// ends construction, so the caller never receives a partly configured instance. Parsing
        /// uses the invariant culture, so "1000" becomes uint 1000 and "false" sets a bool. "-1"
        /// for a uint property throws OverflowException from Convert.ChangeType, and "abc" throws
        /// FormatException.
        /// </summary>
        public ConfigurationSettings(IDictionary<string, string> values = null)
        {
            // A null dictionary is treated as empty, so new ConfigurationSettings() keeps every
            // default.
            foreach (var value in values ?? new Dictionary<string, string>())
            {
                // GetProperty is case-sensitive and finds only public properties, so
                // "pollinterval" is refused. GetType() searches the runtime type, so a subclass's
                // public properties are accepted as keys too.
                var property = GetType().GetProperty(value.Key) ?? throw new ArgumentException("Unknown configuration setting " + value.Key);
                property.SetValue(this, Convert.ChangeType(value.Value, property.PropertyType, CultureInfo.InvariantCulture));
            }
        }

        public bool UsePrivateThreadPool { get; set; } = true;
        public uint PollInterval { get; set; } = 1000;
        public uint PollMaxAge { get; set; } = 1000;
        public uint DynamicVariableMaxAge { get; set; } = 1000;
        public uint DeviceStatusMaxAge { get; set; } = 5000;
        public uint ConfigurationChangeMaxAge { get; set; } = 5000;
        public uint PollingResumeDelayTimeout { get; set; } = 500;
        /// <summary>
        /// This is the only signed time value. It has no Set method, as with UsePrivateThreadPool,
        /// so it changes only through the property or the dictionary.
        /// </summary>
        public int PollingDelayInMs { get; set; } = 100;
        /// <summary>
        /// Direct access and method builtins share priority 1, so these values alone do not order
        /// those two kinds of traffic against each other.
        /// </summary>
        public uint DirectAccessCommPriority { get; set; } = 1;
        public uint MethodBuiltinCommPriority { get; set; } = 1;
        public uint DeviceIdentificationCommPriority { get; set; } = 2;
        public uint DefaultParameterWritePriority { get; set; } = 3;
        public uint DefaultParameterReadPriority { get; set; } = 4;
        public uint DynamicParameterReReadCommPriority { get; set; } = 5;
        public uint ParameterSynchronizationCommPriority { get; set; } = 6;
        public uint ConfigurationChangeCounterCommPriority { get; set; } = 7;

        /// <summary>
        /// The Set methods store the value as given, with no check, so zero or a max age below the
        /// poll interval is accepted.
        /// </summary>
        public void SetPollInterval(uint intervalMSec) => PollInterval = intervalMSec;
        public void SetPollMaxAge(uint maxAge) => PollMaxAge = maxAge;
        public void SetDynamicVariableMaxAge(uint maxAge) => DynamicVariableMaxAge = maxAge;
        public void SetDeviceStatusMaxAge(uint maxAge) => DeviceStatusMaxAge = maxAge;
        public void SetConfigurationChangeMaxAge(uint maxAge) => ConfigurationChangeMaxAge = maxAge;
        public void SetPollingResumeDelayTimeout(uint timeOut) => PollingResumeDelayTimeout = timeOut;
        public void SetDirectAccessCommPriority(uint directAccessCommPriority) => DirectAccessCommPriority = directAccessCommPriority;
        public void SetMethodBuiltinCommPriority(uint methodBuiltinCommPriority) => MethodBuiltinCommPriority = methodBuiltinCommPriority;
        public void SetDefaultParameterReadPriority(uint defaultParameterReadPriority) => DefaultParameterReadPriority = defaultParameterReadPriority;
        public void SetDefaultParameterWritePriority(uint defaultParameterWritePriority) => DefaultParameterWritePriority = defaultParameterWritePriority;
        public void SetDynamicParameterReReadCommPriority(uint dynamicParameterReReadCommPriority) => DynamicParameterReReadCommPriority = dynamicParameterReReadCommPriority;
        public void SetDeviceIdentificationCommPriority(uint deviceIdentificationCommPriority) => DeviceIdentificationCommPriority = deviceIdentificationCommPriority;
        public void SetParameterSynchronizationCommPriority(uint parameterSynchronizationCommPriority) => ParameterSynchronizationCommPriority = parameterSynchronizationCommPriority;
        public void SetConfigurationChangeCounterCommPriority(uint configurationChangeCounterCommPriority) => ConfigurationChangeCounterCommPriority = configurationChangeCounterCommPriority;
    }
}
