using System;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.UsbFfInterface
{
	/// <summary>
	/// Builds one USB fieldbus channel per call; settings and logger are required, while
	/// configurationSettings may be null and is passed through unchecked.
	/// </summary>
	public class UsbFfHsiProvider : IHsiProvider
	{
		#region Properties

		private readonly IDevicesCommSettings settings;
		private readonly ILogger logger;

		private readonly IConfigurationSettings configurationSettings;
		#endregion Properties

		/// <summary>
		///     Public parameterized constructor that sets the class's properties.
		/// </summary>
		/// <param name="devicesCommSettings">Interface to receive HSI config settings.</param>
		/// <param name="logger">Interface to receive logging requests.</param>
		/// <param name="configurationSettings">Configuration settings passed to the request dispatcher.</param>
		public UsbFfHsiProvider(IDevicesCommSettings devicesCommSettings, ILogger logger, IConfigurationSettings configurationSettings)
		{
			if (devicesCommSettings == null)
				throw new ArgumentNullException("devicesCommSettings");
			if (logger == null)
				throw new ArgumentNullException("logger");

			settings = devicesCommSettings;
			this.logger = logger;
			this.configurationSettings = configurationSettings;
		}

		/// <summary>
		/// Creates IHsiComm instance for provided device configuration.
		/// </summary>
		/// <param name="hsiConfiguration">Instance of device configuration that holds IHsi* interfaces implementations for devices.</param>
		/// <returns>New instance of IHsiComm wrapping comminucations with a device.</returns>
		public IHsiComm Create(IHsiConfiguration hsiConfiguration)
		{
			if (hsiConfiguration == null)
				throw new ArgumentNullException("hsiConfiguration");

			// Each call creates a fresh device monitor, host link, processor and thread pool, so
			// channels share none of these objects.
			var requestBuilder = new FfRequestBuilder(settings);
			var responseValidator = new FfResponseValidator();
			var messageInterface = new UsbFfHostComm(new DeviceMonitor(), logger);
			var requestProcessor = new FfRequestProcessor(requestBuilder, responseValidator, messageInterface, logger);

			var privateThreadPool = new PrivateThreadPool(logger);
			// Without a "Name" entry the pool name falls back to an empty string.
			privateThreadPool.ThreadPoolName = hsiConfiguration.Get<string>("Name", string.Empty);
			// At most 10 private threads serve one channel's dispatcher.
			privateThreadPool.MaxPrivatePoolSize = 10;

			var requestQueueFactory = new HsiRequestQueueFactory();
			var requestDispatcher = new HsiRequestDispatcher(requestProcessor, privateThreadPool, requestQueueFactory, logger, configurationSettings);

			// The message interface goes to the channel as well as the processor, so both use the
			// same host link.
			return new HsiComm(requestDispatcher, hsiConfiguration, messageInterface);
		}
	}
}
