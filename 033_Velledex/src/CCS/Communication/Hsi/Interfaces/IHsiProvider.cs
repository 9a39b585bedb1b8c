/*
 * Factory that builds an IHsiComm from one HSI configuration.
 */
namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public interface IHsiProvider
	{
		IHsiComm Create(IHsiConfiguration hsiConfig);
	}
}
