namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// Class that defines some of the commonly used HsiConfigurationData items
	/// </summary>
	public static class HsiConstData
	{
		/// <summary>
		/// The hostpath string used in SendRequestSpecifier, SendRequestResponse, HostSpecifierBase, and HsiConfigurationData 
		/// </summary>
		public const string HostPath = nameof(HostPath);

		/// <summary>
		/// The deviceid string used in SendRequestSpecifier, SendRequestResponse, HostSpecifierBase, and HsiConfigurationData 
		/// </summary>
		public const string DeviceId = nameof(DeviceId);

		/// <summary>
		/// The HsiName string used in SendRequestSpecifier, SendRequestResponse, HostSpecifierBase, and HsiConfigurationData 
		/// </summary>
		public const string HsiName = nameof(HsiName);
	}
}
