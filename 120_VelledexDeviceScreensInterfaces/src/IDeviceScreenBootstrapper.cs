namespace Velledex.DeviceScreens.Interfaces
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data.Serialization.Interfaces;
    using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
	using Velledex.Utilities.Common.Interfaces;
	using Velledex.CCS.Common.Data;

	/// <summary>
	/// IDeviceScreenBootstrapper interface.
	/// </summary>
	public interface IDeviceScreenBootstrapper
	{
		/// <summary>
		/// Bootstrap the paremter.
		/// </summary>
		IDeviceScreenCreator Bootstrap(
			ILogger logger,
			IModelFactory factory,
			IUnsolicitedUiService unsolicitedUiService,
			IActivityManager activityManager,
			ISubscriptionActivityManager subscriptionActivityManager,
			IDataSerializationService dataSerializationService,
			INotificationService notificationService, 
			INodeInformationProvider nodeInformationProvider,
			IDeviceAccessServices deviceAccessServices,
			IContainerDefaultLabelProvider containerDefaultLabelProvider,
			IModelContext modelContext,
			IDeviceTypeInfoProvider deviceTypeInfoProvider,
			IUipLauncherFactory uipLauncherFactory,
			IUipInformationProvider uipInformationProvider,
			IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusAdministrator,
            IPrePostCommitActionService prePostCommitActionService,
			IEventAggregator eventAggregator,
			IElectronicSignatureService electronicSignatureService = null,
			IDeviceScreenHostOptions deviceScreenHostOptions = null);
	}
}
