/*
 * Publishes one HasComponent reference to a DeviceNode for each SystemId reported by the injected
 * device collection service. Each reference uses the SystemId's string form as its browse name and
 * carries the SystemId itself in the node properties. Nothing is cached, so every call queries
 * GetAllSystemIds again.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;

public class SystemReferenceProvider : IReferenceProvider
{
    #region Private Methods

    /// <summary>
    /// Shared by the single lookup and the full listing, so both describe a given system
    /// identically.
    /// </summary>
    private ReferenceInfo BuildReferenceInfo(SystemId systemId)
    {
        ReferenceInfo refInfo = new ReferenceInfo(new HasComponent(),
            new NodeInfo(typeof(DeviceNode), systemId.ToString(), new DeviceType(), new Dictionary<string, object>() { { "SystemId", systemId } }));

        return refInfo;
    }
    #endregion

    #region Private Members

    private readonly IDeviceCollectionService deviceCollection;

    #endregion

    #region Ctor

    public SystemReferenceProvider(IDeviceCollectionService deviceCollection)
    {
        this.deviceCollection = deviceCollection;
    }
    #endregion

    #region Public Methods

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo referenceInfo)
    {
        Status status;

        // Matches on the exact string form. SingleOrDefault returns null when no id matches and
        // throws InvalidOperationException when two ids produce the same string.
        var system = deviceCollection.GetAllSystemIds().SingleOrDefault(b => b.ToString() == targetBrowseName);
        if (system != null)
        {
            referenceInfo = BuildReferenceInfo(system);
            status = new Status(null, default(StatusType), true);
        }
        else
        {
            referenceInfo = null;
            status = new Status(StatusCodes.InformationModelStatus.BrowseNameInvalid, default(StatusType), false);
        }

        return status;
    }

    /// <summary>
    /// Results follow the order of GetAllSystemIds; each reference is built first and then checked
    /// against the filter.
    /// </summary>
    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        List<ReferenceInfo> refInfos = new List<ReferenceInfo>();
        foreach (var sysId in deviceCollection.GetAllSystemIds())
        {
            ReferenceInfo refInfo = BuildReferenceInfo(sysId);

            if (filter.Validate(refInfo))
            {
                refInfos.Add(refInfo);
            }
        }
        return refInfos;
    }
    #endregion
}
