/*
 * Declares two asynchronous contracts that each have an InitializeAsync taking an
 * IHsiConfiguration and a ShutdownAsync. One sends and scans requests described by a
 * HostSpecifierBase and reports host connections through an event; the other returns a
 * HierarchyItem.
 */
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;
using System;
using System.Threading.Tasks;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.CommServer
{
    public interface ITaskBasedCommServerComm
    {
        event Action<string, bool> HostConnectionEvent;
        Task<bool> SendAsync(HostSpecifierBase request);
        Task<bool> ScanAsync(HostSpecifierBase request);
        Task<bool> InitializeAsync(IHsiConfiguration configuration);
        Task<bool> ShutdownAsync();
        bool Initialized { get; }
    }

    public interface ITaskBasedHostHierarchy
    {
        Task<HierarchyItem> GetHierarchyAsync();
        Task<bool> ShutdownAsync();
        Task<bool> InitializeAsync(IHsiConfiguration configuration);
        /// <summary>
        /// Hands back the OPC UA server certificate as a string rather than a certificate object.
        /// </summary>
        Task<string> GetUntrustedOpcUaServerCertificateAsync();
    }
}
