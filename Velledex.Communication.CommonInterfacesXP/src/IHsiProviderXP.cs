using System;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.Communication.CommonInterfacesXP
{
    /// <summary>
    /// An HSI provider of the handheld: besides creating the HSI it tells when one was created and
    /// hands out the host communication object of the channel it created last, through which the
    /// host reaches the channel's own host operations (for FF, ITrexFfHostComm).
    /// </summary>
    public interface IHsiProviderXP : IHsiProvider
    {
        /// <summary>
        /// Raised after Create has made and initialized an HSI.
        /// </summary>
        event Action HsiCreated;

        /// <summary>
        /// The host communication object of the most recently created HSI (null before the first Create).
        /// </summary>
        IHostComm HostComm { get; }
    }
}
