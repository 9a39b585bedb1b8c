namespace Velledex.CCS.Communication.Hsi.HartModem.Bootstrapper
{
	using Velledex.AMS.Public.Communication.HARTModemDriver.Library;
	using Velledex.AMS.Public.Communication.HARTModemDriver.Library.Interfaces;
	using Velledex.CCS.Common.DotNet.Interfaces;
	using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
	using Velledex.CCS.Common.Logging.Interfaces;
	using Velledex.CCS.Common.Threading.Implementation;
	using Velledex.CCS.Common.Threading.Interfaces;
	using Velledex.CCS.HsiServices.Interfaces;
	using Velledex.CCS.Communication.Hsi.Common;
	using Velledex.CCS.Communication.Hsi.Interfaces;
	using System;

	/// <summary>
	/// Implementation of <see cref="IHartModemHsiProvider"/> for the AMS Hart Modem Driver type of Hsi.
	/// </summary>
	public class HartModemDriverHsiProvider : IHartModemHsiProvider
	{
		private readonly IDevicesCommSettings _devicesCommSettings;

		private readonly ILogger _deviceServicesLogger;

		private readonly IConfigurationSettings _configurationSettings;

		private readonly IDotNetWrapper _dotNetProvider;

		/// <summary>
		/// An explicit constructor for a <see cref="HartModemDriverHsiProvider"/>
		/// </summary>
		/// <param name="settings">device's settings to determine which type of Service to obtain</param>
		/// <param name="logger">Hsi Services logger</param>
        /// <param name="configurationSettings">Configuration Manager</param>
        /// <param name="dotNetProvider">.Net Wrapper</param>
		public HartModemDriverHsiProvider(IDevicesCommSettings settings, ILogger logger, IConfigurationSettings configurationSettings, IDotNetWrapper dotNetProvider)
		{
			this._devicesCommSettings = settings;
			this._deviceServicesLogger = logger;
			this._configurationSettings = configurationSettings;
			this._dotNetProvider = dotNetProvider;

		}

		#region Implementation IIoProvider

		/// <summary>
		/// Creates a Hsi-specific type of IoPort.
		/// </summary>
		/// <param name="hsiConfig">The configuration settings that are specified for the particular Hsi-specific IoPort.</param>
		/// <returns>The specified Hsi-specific object.</returns>
		public IHsiComm Create(IHsiConfiguration hsiConfig)
		{
			if (hsiConfig == null)
			{
				throw new ArgumentNullException("hsiConfig");
			}

			// The message builder builds HART requests from the device settings and configuration; a new
			// instance is made for every call to Create, so channels do not share request state.
			PollingAddressMessageBuilder messageBuilder = new PollingAddressMessageBuilder(
					this._devicesCommSettings,
					this._configurationSettings);

			IResponseValidator validator = new HartResponseValidator(this._dotNetProvider, this._deviceServicesLogger);

			// The same adapter instance is passed to both the request processor and the returned
			// channel, so requests and channel setup reach one modem connection.
			IHostComm hostComm = new HartModemHostComm(new HartCommunicator(this._deviceServicesLogger));

			// The processor ties request building, response validation and modem transport
			// together and is the only work item the dispatcher runs.
			HartRequestProcessor requestProcessor = new HartRequestProcessor(messageBuilder, validator, hostComm, this._deviceServicesLogger);

			IPrivateThreadPool threadPool = new PrivateThreadPool(this._deviceServicesLogger);
			// An empty name is used when the configuration has no "Name" entry, so pools of
			// unnamed channels cannot be told apart in logs.
			threadPool.ThreadPoolName = hsiConfig.Get<string>("Name", string.Empty);
			// At most ten worker threads serve this channel; raising it lets more requests reach
			// the single modem at once.
			threadPool.MaxPrivatePoolSize = 10;

			HsiRequestDispatcher hsiRequestDispatcher = new HsiRequestDispatcher(
											requestProcessor,
											threadPool,
											new HsiRequestQueueFactory(),
											this._deviceServicesLogger,
											this._configurationSettings);

			// The channel takes the dispatcher, configuration and adapter; it is returned only
			// after Initialize, so callers never receive an unstarted channel.
			HartHsiComm protocol = new HartHsiComm(
											hsiRequestDispatcher,
											hsiConfig,
											hostComm);

			// If Initialize throws, the exception propagates and the objects built above are not
			// returned to the caller.
			protocol.Initialize();

			return protocol;
		}

		#endregion
	}
}
