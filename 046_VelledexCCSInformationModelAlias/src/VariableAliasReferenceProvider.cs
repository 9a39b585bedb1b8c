using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Aliasing
{
    /// <summary>
    ///     Provides <see cref="ReferenceInfo" /> for a <see cref="VariableAliasNode"/>.
    /// </summary>
    public class VariableAliasReferenceProvider : IReferenceProvider
    {
        /// <summary>
        ///     Gets a mapping of the supported <see cref="DDItem"/> types to the corresponding
        ///     <see cref="NodeType"/> used for the object nodes that represent them.
        /// </summary>
        /// <remarks>
        ///     Currently, these node types should be defined in other
        ///     assemblies, which do not have a dependency on this one, in order to preserve the
        ///     acyclical relationship between assemblies.  Therefore there is no easy way to add
        ///     other types aside from modifying this code.
        /// </remarks>
        public IDictionary<Type, NodeType> SupportedDdItemToNodeTypeMap { get; private set; }

        private readonly IParameterBrowsePathBuilder browsePathBuilder;
        private readonly IDotNetWrapper dotNetWrapper;

        /// <summary>
        ///     Initializes a new instance of the <see cref="VariableAliasReferenceProvider"/> class.
        /// </summary>
        /// <param name="browsePathBuilder">
        ///     An <see cref="IParameterBrowsePathBuilder"/> used to create browse path names.
        /// </param>
        /// <param name="dotNetWrapper">
        ///     An object used for low level functionality.
        /// </param>
        public VariableAliasReferenceProvider(
            IParameterBrowsePathBuilder browsePathBuilder,
            IDotNetWrapper dotNetWrapper
        )
        {
            // Neither dependency is checked for null. A null wrapper or path builder fails only at
            // its first use.
            this.browsePathBuilder = browsePathBuilder;
            this.dotNetWrapper = dotNetWrapper;

            // This is a lot of duplicated code, but allows the model to be expanded without dependency
            // resolution (read: circular reference exceptions)
            this.SupportedDdItemToNodeTypeMap = new Dictionary<Type, NodeType>
            {
                {
                    typeof(Variable),
                    new NodeType(
                        typeof(VariableAliasType),
                        typeof(VariableAliasNode),
                        typeof(HasComponent)
                    )
                },
            };
        }

        #region IReferenceProvider Implementation

        /// <summary>
        ///     Attempts to get the <see cref="ReferenceInfo"/> for a given source node and object browse
        ///     name.
        /// </summary>
        /// <param name="sourceNode">
        ///     The source node.
        /// </param>
        /// <param name="targetBrowseName">
        ///     The browse name of the reference to be created, which is the index of the critical
        ///     parameter.
        /// </param>
        /// <param name="callContext">
        ///     The <see cref="CallContext"/>.
        /// </param>
        /// <param name="validRefInfo">
        ///     If the reference is a critical parameter, the created <see cref="ReferenceInfo"/>.
        /// </param>
        /// <returns>
        ///     A <see cref="Status"/> indicating if the reference info could be found
        ///     successfully.
        /// </returns>
        public Status TryGetReferenceInfo(
            INode sourceNode,
            string targetBrowseName,
            CallContext callContext,
            out ReferenceInfo validRefInfo
        )
        {
            // Callers must pass a node that implements ISetNode; any other node type makes this
            // cast throw InvalidCastException instead of returning a status.
            ISetNode setNode = (ISetNode)sourceNode;

            GetCriticalParametersResult criticalParametersResult =
                ConfigurationSynchronousWrapper.GetCriticalParameters(setNode, callContext);

            // Set before the first early return, so every failing path leaves the out parameter
            // null.
            validRefInfo = null;
            if (!criticalParametersResult.Status.IsSuccessful)
            {
                return criticalParametersResult.Status;
            }

            // The browse name must parse as an unsigned integer below the number of critical
            // parameters. For example, with three parameters "0" to "2" are accepted, while "3",
            // "-1" and "abc" give InvalidBrowseName as a warning instead of throwing.
            uint index = 0;
            if (!this.dotNetWrapper.UInt32TryParse(targetBrowseName, ref index)
                || index >= criticalParametersResult.CriticalParameterReferences.Count())
            {
                return new Status(StatusCodes.InformationModelStatus.InvalidBrowseName, StatusType.Warning, false);
            }

            // The index was range-checked against the same sequence, so the cast to int and the
            // list lookup cannot go out of bounds.
            var reference = criticalParametersResult.CriticalParameterReferences.ToList()[(int)index];

            // Only DD item types listed in SupportedDdItemToNodeTypeMap can be aliased. Any other
            // item type gives InvalidArgument, and validRefInfo stays null.
            if (!this.SupportedDdItemToNodeTypeMap.TryGetValue(
                    reference.DdItem.GetType(),
                    out NodeType requestedMenuObjtype))
            {
                return new Status(StatusCodes.InformationModelStatus.InvalidArgument, StatusType.Warning, false);
            }

            GetParameterAncestorResult getAncestorResult =
                ConfigurationSynchronousWrapper.GetParameterAncestors(
                    setNode.TopologyElementNode.View.ConfigurationManager,
                    reference.Identifier,
                    callContext,
                    setNode.TopologyElementNode.WorkspaceHandle
                );

            if (!getAncestorResult.Status.IsSuccessful)
            {
                return getAncestorResult.Status;
            }

            // The ancestor chain of the parameter, not its index, decides the relative browse path
            // that the alias node resolves against.
            string relativeBrowsePath = this.browsePathBuilder.BuildRelativeBrowsePath(getAncestorResult.References);

            validRefInfo = this.GetAliasReferenceInfo(
                setNode.TopologyElementNode.View.ConfigurationManager,
                index.ToString(CultureInfo.InvariantCulture),
                relativeBrowsePath,
                requestedMenuObjtype
            );

            // A successful result still carries the Warning type with a null code. Callers should
            // check IsSuccessful rather than the status type.
            return new Status(null, StatusType.Warning, true);
        }

        /// <summary>
        ///     Gets all <see cref="ReferenceInfo"/> objects that could be returned after Browse
        ///     call of on the given <paramref name="sourceNode"/>.
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="callContext"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        /// <exception cref="StatusException"></exception>
        public IEnumerable<ReferenceInfo> GetAllReferenceInfos(
            INode sourceNode,
            CallContext callContext,
            IFilter filter
        )
        {
            // Callers must pass an ISetNode here as well. Unlike TryGetReferenceInfo, this method
            // throws StatusException on a failed lookup instead of returning the status.
            ISetNode setNode = (ISetNode)sourceNode;

            GetCriticalParametersResult getResult =
                ConfigurationSynchronousWrapper.GetCriticalParameters(setNode, callContext);

            if (!getResult.Status.IsSuccessful)
            {
                throw new StatusException(
                    getResult.Status,
                    $"Bad status attempting to {nameof(ConfigurationSynchronousWrapper.GetCriticalParameters)}: for Node {sourceNode.BrowseName}, with status {getResult.Status}"
                );
            }

            List<ReferenceInfo> toReturn = new List<ReferenceInfo>();
            // Names are the positions 0..n-1 in the critical parameter sequence, so a name
            // produced here can be resolved again by TryGetReferenceInfo. Because of that, the
            // enumeration order of CriticalParameterReferences must stay stable between the two
            // calls.
            for (int index = 0; index < getResult.CriticalParameterReferences.Count(); index++)
            {
                // Count() and ToList() are re-evaluated on every pass through the loop, and one
                // ancestor lookup is made per parameter. A single failure aborts the whole browse.
                GetParameterAncestorResult getAncestorResult =
                    ConfigurationSynchronousWrapper.GetParameterAncestors(
                        setNode.TopologyElementNode.View.ConfigurationManager,
                        getResult.CriticalParameterReferences.ToList()[index].Identifier,
                        callContext,
                        setNode.TopologyElementNode.WorkspaceHandle
                    );

                if (!getAncestorResult.Status.IsSuccessful)
                {
                    throw new StatusException(
                        getAncestorResult.Status,
                        $"Bad status attempting to {nameof(ConfigurationSynchronousWrapper.GetParameterAncestors)}: for Node {sourceNode.BrowseName}, with status {getAncestorResult.Status}"
                    );
                }

                string relativeBrowsePath = this.browsePathBuilder.BuildRelativeBrowsePath(getAncestorResult.References);

                // The NodeType here is fixed to the Variable alias type and does not go through
                // SupportedDdItemToNodeTypeMap. Items of any DD type are listed, even though
                // TryGetReferenceInfo would reject unsupported types for the same index.
                ReferenceInfo referenceInfo = this.GetAliasReferenceInfo(
                    setNode.TopologyElementNode.View.ConfigurationManager,
                    index.ToString(CultureInfo.InvariantCulture),
                    relativeBrowsePath,
                    new NodeType(
                        typeof(VariableAliasType),
                        typeof(VariableAliasNode),
                        typeof(HasComponent)
                    )
                );

                // The filter is applied after each ReferenceInfo has been built, so filtered-out
                // entries still cost an ancestor lookup.
                if (filter.Validate(referenceInfo))
                {
                    toReturn.Add(referenceInfo);
                }
            }

            return toReturn;
        }

        #endregion IReferenceProvider Implementation

        #region Utility

        /// <summary>
        ///     Generates a <see cref="ReferenceInfo"/> object representing an alias configuration
        ///     menu for CSP.
        /// </summary>
        /// <param name="configManager"></param>
        /// <param name="name"></param>
        /// <param name="relativeBrowsePathKey"></param>
        /// <param name="requestedMenuObjtype"></param>
        /// <returns></returns>
        private ReferenceInfo GetAliasReferenceInfo(
            IConfigurationManager configManager,
            string name,
            string relativeBrowsePathKey,
            NodeType requestedMenuObjtype
        )
        {
            // These keys are looked up by name when the alias node is created. Renaming either key
            // breaks that lookup.
            Dictionary<string, object> map = new Dictionary<string, object>()
            {
                { "ConfigurationManager", configManager },
                { "RelativeBrowsePathKey", relativeBrowsePathKey }
            };

            return new ReferenceInfo
            (
                (BaseReferenceType)Activator.CreateInstance(requestedMenuObjtype.BaseReferenceType),
                new NodeInfo
                (
                    requestedMenuObjtype.ParamNodeType,
                    name,
                    (BaseObjectType)Activator.CreateInstance(requestedMenuObjtype.ParamTypeDifinitionType),
                    map
                )
            );
        }

        #endregion
    }
}
