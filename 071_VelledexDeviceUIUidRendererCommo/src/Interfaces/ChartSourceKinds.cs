using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>A chart source drawn as a trace.</summary>
    public interface ITraceSource
    {
        /// <summary>Subscribes to the source's values.</summary>
        Task SubscribeAsync();
    }

    /// <summary>A chart source giving the values of the X axis.</summary>
    public interface IXAxisSource
    {
        /// <summary>Subscribes to the source's values.</summary>
        Task SubscribeAsync();
    }

    /// <summary>A chart source drawn as annotations.</summary>
    public interface IAnnotationSource
    {
        /// <summary>Subscribes to the source's values.</summary>
        Task SubscribeAsync();
    }
}
