using Velledex.CCS.Configuration.Interfaces.Results;

namespace Velledex.CCS.Configuration.Interfaces
{
    /// <summary>
    /// Defines callbacks to the host application.
    /// </summary>
    public interface IConfigurationPublishing
    {
        /// <summary>
        /// To allow a Configuration component to publish a result to a synchronous group.
        /// </summary>
        /// <param name="publishResult">The Publish result.</param>
        void Publish(PublishResult publishResult);
    }
}
