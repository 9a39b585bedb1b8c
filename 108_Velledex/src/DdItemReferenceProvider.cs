/*
 * Resolves the child references of a set node into ReferenceInfo entries, either a single one
 * looked up by browse name or all of them at once. Both paths cast the source node to ISetNode,
 * fetch parameter references through ConfigurationSynchronousWrapper and branch on the runtime
 * type of each reference's DdItem. Variable items need their variable type attribute read before
 * VariableReferenceProviderUtility can build them. Record, ValueArray and List items are built by
 * ConfigurationReferenceProviderUtility with a NodeType taken from a lookup table.
 * ParameterSetReferenceProvider passes the fixed name "ParameterSet" to SetReferenceProvider for
 * ParameterSetNode.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Interfaces = Velledex.CCS.InformationModel.Fdi.Interfaces;
using Nodes = Velledex.CCS.InformationModel.Fdi.Nodes;

public class DdItemReferenceProvider : IReferenceProvider
{
	/// <summary>
	/// The lookup uses the exact type returned by GetType, so a subclass of Record, ValueArray or
	/// List finds no entry here and is treated as unsupported.
	/// </summary>
	private readonly IDictionary<Type, NodeType> nodeTypesByDdItemType = new Dictionary<Type, NodeType>
														 {
															 {
																 typeof(Record),
																 new NodeType(typeof(RecordType), typeof (Nodes.RecordNode), typeof(HasComponent))
															 },

															 {
																 typeof(ValueArray),
																 new NodeType(typeof(ValueArrayType), typeof(Nodes.ValueArrayNode), typeof(HasComponent))
															 },
															 {
																 typeof (List),
																 new NodeType(typeof(ListType), typeof(Nodes.ListNode), typeof(HasComponent))
															 }
														 };

	/// <summary>
	/// On every failure path validRefInfo stays null and an error status is returned, so callers
	/// should check the status before reading it.
	/// </summary>
	public Status TryGetReferenceInfo(INode sourceNode, string targetBrowseName, CallContext callContext, out ReferenceInfo validRefInfo)
	{
		validRefInfo = null;
		// A direct cast, so a source node that is not an ISetNode throws InvalidCastException
		// instead of returning a status.
		var setNode = (Interfaces.ISetNode)sourceNode;
		GetParameterByNameResult parameterByNameResult = ConfigurationSynchronousWrapper.GetParameterByName(setNode, targetBrowseName, callContext);
		Reference reference = parameterByNameResult.Parameter;
		Status status = parameterByNameResult.Status;
		ParameterReference parameterReference;
		if (!status.IsSuccessful)
		{
			return status;
		}
		else
		{
			// A reference that is not a ParameterReference is reported as an unknown node, not as
			// an invalid reference.
			parameterReference = reference as ParameterReference;
			if (parameterReference == null)
			{
				return new Status(StatusCodes.InformationModelStatus.BadNodeIdUnknown, StatusType.Error, false);
			}
			else
			{
				// The name returned by the configuration must equal the requested browse name
				// exactly (ordinal, case-sensitive), otherwise the result is rejected as unknown.
				if (!(parameterReference.ParameterName == targetBrowseName))
				{
					return new Status(StatusCodes.InformationModelStatus.BadNodeIdUnknown, StatusType.Error, false);
				}
				else
				{
					// Variables are checked before the table lookup because they are built by a
					// different utility and never appear in nodeTypesByDdItemType.
					if (((Reference)parameterReference).DdItem is Variable)
					{
						VariableTypeEnum variableType;
						// The variable type must be read first because TryBuildVariableReference
						// takes it as an input.
						status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.WorkspaceHandle, parameterReference, callContext, out variableType);
						if (!status.IsSuccessful)
						{
							return status;
						}
						return VariableReferenceProviderUtility.TryBuildVariableReference(parameterReference, setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.View.AccessControlNode, setNode.TopologyElementNode.WorkspaceHandle, parameterReference.ParameterName, false, false, false, typeof(HasComponent), variableType, out validRefInfo);
					}

					NodeType nodeType;
					if (this.nodeTypesByDdItemType.TryGetValue(((Reference)parameterReference).DdItem.GetType(), out nodeType))
					{
						validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo((Reference)parameterReference, setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.View.AccessControlNode, parameterReference.ParameterName, nodeType, setNode.TopologyElementNode.WorkspaceHandle);
						// At this point status still holds the successful result of the parameter
						// lookup.
						return status;
					}
					else
					{
						// Any DdItem type other than Variable, Record, ValueArray or List ends up
						// here.
						return new Status(StatusCodes.InformationModelStatus.InvalidReferenceKey, StatusType.Error, false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Failures are handled unevenly: a failed variable type read throws, a failed variable build
	/// is silently skipped, and unmapped DdItem types are silently dropped.
	/// </summary>
	public IEnumerable<ReferenceInfo> GetAllReferenceInfos(INode sourceNode, CallContext callContext, IFilter filter)
	{
		var setNode = (Interfaces.ISetNode)sourceNode;
		IEnumerable<Reference> references = GetReferences(setNode, callContext);
		List<ReferenceInfo> referenceInfoList = new List<ReferenceInfo>();

		// These out variables are declared once and overwritten on each loop iteration.
		ReferenceInfo id;
		VariableTypeEnum variableType;
		foreach (var reference in references)
		{
			// A direct cast, so a parameter set holding any non-ParameterReference throws here,
			// whereas TryGetReferenceInfo returns a status in that case.
			ParameterReference parameterReference = (ParameterReference)reference;
			NodeType nodeType;
			if (((Reference)parameterReference).DdItem is Variable)
			{
				Status status = VariableReferenceProviderUtility.TryGetVariableTypeAttribute(setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.WorkspaceHandle, parameterReference, callContext, out variableType);
				if (!status.IsSuccessful)
					throw new StatusException(status, "Unable to read VariableType Attribute");
				// Because of the short-circuit, the filter only sees references that were built
				// successfully.
				if (VariableReferenceProviderUtility.TryBuildVariableReference(parameterReference, setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.View.AccessControlNode, setNode.TopologyElementNode.WorkspaceHandle, parameterReference.ParameterName, false, false, false, typeof(HasComponent), variableType, out id).IsSuccessful && filter.Validate(id))
					referenceInfoList.Add(id);
			}
			else
			{
				if (this.nodeTypesByDdItemType.TryGetValue(((Reference)parameterReference).DdItem.GetType(), out nodeType))
				{
					ReferenceInfo referenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(reference, setNode.TopologyElementNode.View.ConfigurationManager, setNode.TopologyElementNode.View.AccessControlNode, parameterReference.ParameterName, nodeType, setNode.TopologyElementNode.WorkspaceHandle);
					if (filter.Validate(referenceInfo))
						referenceInfoList.Add(referenceInfo);
				}
			}
		}

		return referenceInfoList;
	}

	/// <summary>
	/// Turns a failed status into a StatusException carrying the node's browse name, so callers
	/// receive either references or an exception, never a failure status.
	/// </summary>
	private static IEnumerable<Reference> GetReferences(Interfaces.ISetNode setNode, CallContext callContext)
	{
		GetParameterSetResult referencesResult = ConfigurationSynchronousWrapper.GetParameterSet(setNode, callContext);
		if (!referencesResult.Status.IsSuccessful)
			throw new StatusException(referencesResult.Status, string.Format("Bad status attempting to BeginGetParameterSet: Items reference for Node {0}, with status {1}", ((INode)setNode).BrowseName, referencesResult.Status));
		IEnumerable<Reference> references = referencesResult.Parameters;

		return references;
	}
}

public class ParameterSetReferenceProvider : SetReferenceProvider<Nodes.ParameterSetNode>
{
	public ParameterSetReferenceProvider()
		: base("ParameterSet")
	{
	}
}
