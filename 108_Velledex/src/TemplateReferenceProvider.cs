/*
 * Exposes every template in the template collection service as a HasComponent reference to a
 * TemplateNode. The template's string form is the browse name, and the SystemId itself is stored
 * under the "SystemId" key. The source node is never consulted, so every node using this provider
 * sees the same template list.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.TemplateServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

public class TemplateReferenceProvider : IReferenceProvider
{
    private readonly ITemplateCollectionService _templateService;

    public TemplateReferenceProvider(ITemplateCollectionService templateService)
    {
        _templateService = templateService;
    }

    public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo referenceInfo)
    {
        Status status;
        referenceInfo = null;
        // Matching is exact, case-sensitive string equality, and SingleOrDefault throws
        // InvalidOperationException if two templates share the same string form.
        var templateId = _templateService.GetAllTemplates().SingleOrDefault(a => a.ToString() == targetBrowseName);
        if (templateId == null)
        {
            // On a miss the out parameter stays null and BadReferenceNotFound is returned.
            status = new Status(StatusCodes.InformationModelStatus.BadReferenceNotFound);
            return status;
        }
        referenceInfo = BuildReferenceInfo(templateId);
        status = new Status(null, StatusType.Good, true);

        return status;
    }

    public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
    {
        var refInfos = new List<ReferenceInfo>();
        // The service is queried again on every call, with no caching between calls.
        foreach (var templateId in _templateService.GetAllTemplates())
        {
            var refInfo = BuildReferenceInfo(templateId);
            if (filter.Validate(refInfo))
            {
                refInfos.Add(refInfo);
            }
        }

        return refInfos;
    }

    private ReferenceInfo BuildReferenceInfo(SystemId templateId)
    {
        return new ReferenceInfo(
            new HasComponent(),
            new NodeInfo(
                typeof(TemplateNode),
                templateId.ToString(),
                new TemplateType(),
                new Dictionary<string, object>(){{"SystemId", templateId}}
                ));
    }
}
