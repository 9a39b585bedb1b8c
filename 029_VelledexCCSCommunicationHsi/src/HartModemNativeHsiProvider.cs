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
	using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Factories;
	using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
	using Velledex.CCS.Communication.Hsi.Interfaces;
	using System;

	/// <summary>
	/// Implementation of <see cref="IHartModemHsiProvider"/> for the AMS Hart Modem Library
	/// type of Hsi.native.
	/// </summary>
	public class HartModemNativeHsiProvider : IHartModemHsiProvider
	{
		private readonly IDevicesCommSettings _devicesCommSettings;

		private readonly ILogger _deviceServicesLogger;

		private readonly IConfigurationSettings _configurationSettings;

		private readonly IDotNetWrapper _dotNetProvider;

		/// <summary>
		/// An explicit constructor for a <see cref="HartModemNativeHsiProvider"/>
		/// </summary>
		/// <param name="settings">device's settings to determine which type of Service to obtain</param>
		/// <param name="logger">Hsi Services logger</param>
		/// <param name="configurationSettings">Configuration Manager</param>
		/// <param name="dotNetProvider">.Net Wrapper</param>
		public HartModemNativeHsiProvider(IDevicesCommSettings settings, ILogger logger, IConfigurationSettings configurationSettings, IDotNetWrapper dotNetProvider)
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

			PollingAddressMessageBuilder messageBuilder = new PollingAddressMessageBuilder(
					this._devicesCommSettings,
					this._configurationSettings);

			IResponseValidator validator = new HartResponseValidator(this._dotNetProvider, this._deviceServicesLogger);

			// This callback is created but not passed to any object built below.
			HartModemLogger loggingCallback = new HartModemLogger(this._deviceServicesLogger);

			// Now, here we choose the specific implementation of IHartModemDevice.

			HartModemDeviceFactory changeModemFactory = new HartModemDeviceFactory(this._deviceServicesLogger);
			// The factory decides which IHartModemDevice implementation is used; this provider
			// depends only on the interface, so another modem implementation can be used without
			// changing the pipeline.
			IHartModemDevice modemDevice = changeModemFactory.CreateHartModemDevice();

            // The facade adapts the modem device to IHostComm; the same instance is given to the
            // request processor and to the channel, so both reach one modem.
            IHostComm hostComm = new HartDeviceHsiModemFacade(modemDevice, this._deviceServicesLogger);

			// The processor combines request building, response validation and transport, and is
			// the only work item the dispatcher runs.
			HartRequestProcessor requestProcessor = new HartRequestProcessor(messageBuilder, validator, hostComm, this._deviceServicesLogger);

			IPrivateThreadPool threadPool = new PrivateThreadPool(this._deviceServicesLogger);
			// The pool name comes from the channel's "Name" entry, or is empty when that entry is
			// missing.
			threadPool.ThreadPoolName = hsiConfig.Get("Name", string.Empty);
			// At most ten worker threads serve this channel, the same limit as in the other two
			// providers.
			threadPool.MaxPrivatePoolSize = 10;

			HsiRequestDispatcher hsiRequestDispatcher = new HsiRequestDispatcher(requestProcessor, threadPool, new HsiRequestQueueFactory(), this._deviceServicesLogger, this._configurationSettings);

			HartHsiComm protocol = new HartHsiComm(hsiRequestDispatcher, hsiConfig, hostComm);

			// The channel is returned only after Initialize completes; an exception from it
			// propagates and the objects built above are not returned.
			protocol.Initialize();

			return protocol;
		}

		#endregion
	}
}
