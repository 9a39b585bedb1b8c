/*
 * Exposes a single reference named "NonEdit" from a view node to the Device workspace of its
 * configuration manager, linked by HasComponent rather than the HasEdit used for the edit
 * workspace. Lookup by browse name and listing under a filter both build the same reference
 * through the inherited CreateReferenceInfo, so the two calls must stay in step.
 */
namespace Velledex.CCS.InformationModel.Fdi.References
{
    using System.Collections.Generic;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Configuration.Interfaces;
    using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
    using Velledex.CCS.InformationModel.BrowseFiltering;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;
    using Velledex.CCS.InformationModel.Fdi.Nodes;
    using Velledex.CCS.InformationModel.Framework.Common;

    /// <summary>
    /// Provides NonEditWorkspace references
    /// </summary>
    public class NonEditWorkspaceReferenceProvider : ReferenceInfoFactory, IReferenceProvider
    {
        /// <inheritdoc/>
        public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
        {
            // Returned unchanged when the name matches.
            var status = new Status(null, StatusType.InformationModelStatus, true);

            // Case-sensitive exact compare, so any other name, including null, yields
            // BadBrowseNameInvalid with a null reference.
            if (targetBrowseName != "NonEdit")
            {
                status = new Status(StatusCodes.InformationModelStatus.BadBrowseNameInvalid, StatusType.InformationModelStatus, false);
                validRefInfo = null;
                return status;
            }

            // The source node must be an IViewNode or the cast throws InvalidCastException, and
            // the "NonEdit" name maps to WorkspaceId.Device.
            validRefInfo = CreateReferenceInfo(
                    sourceNode,
                    ((IViewNode)sourceNode).ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device),
                    ((IViewNode)sourceNode).ConfigurationManager.Identifier,
                    new HasComponent(),
                    typeof(NonEditWorkspaceNode),
                    "NonEdit");
            
            return status;
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
        {
            var refs = new List<ReferenceInfo>();

            var validReference = CreateReferenceInfo(
                    sourceNode,
                    ((IViewNode)sourceNode).ConfigurationManager.GetWorkspaceHandle(WorkspaceId.Device),
                    ((IViewNode)sourceNode).ConfigurationManager.Identifier,
                    new HasComponent(),
                    typeof(NonEditWorkspaceNode),
                    "NonEdit");

            // Only a reference the filter accepts is returned, so the list has zero or one entry.
            if (filter.Validate(validReference))
            {
                refs.Add(validReference);
            }

            return refs;
        }
    }
}
