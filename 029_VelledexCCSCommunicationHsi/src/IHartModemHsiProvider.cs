namespace Velledex.CCS.Communication.Hsi.HartModem.Bootstrapper
{
	using Velledex.CCS.Communication.Hsi.Interfaces;

	/// <summary>
	/// An HSI provider of a HART modem channel; the host's HSI instance factory picks it by its type and
	/// calls Create with the channel's configuration.
	/// </summary>
	public interface IHartModemHsiProvider : IHsiProvider
	{
	}
}
