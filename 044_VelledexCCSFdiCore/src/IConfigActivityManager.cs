using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Device activity need to be used to query device's Online Data Sources of type communication for each device
    /// that may be part of the topology, specified in the workspaceDirector.
    /// Having a ConfigActivity and a Config Change Acivity (Check In -> Start Activity, Check Out -> Commit) 
    /// will save resources and improve performance when there is a need to query a large number of different parameters Device children
    /// at a time for a device.
    /// A Device onlineDataSource's onlineDataSource.Activity property is to be set using this interface, for each device .
    /// </summary>
    public interface IConfigActivityManager
    {
        ///
        /// <summary>
        /// Activity need to be used to query device's Online Data Sources of type communication for each device that may be part of the topology.
        /// </summary>
        ///
        Status CheckInActivity(ConfigActivity activity);

        ///
        /// <summary>
        /// Pair activity to the Activity provided to CheckInActivity
        /// </summary>
        ///
        void CheckOutActivity(ConfigActivity activity);
    }
}
