/*
 * Helpers shared by the variable reference providers. TryGetVariableTypeAttribute reads a
 * parameter's VariableType attribute through the configuration manager. TryBuildVariableReference
 * maps a variable type to its parameter node class and builds the reference info with the caller's
 * reference type and three display flags. Both return a Status and report through an out
 * parameter, which holds Undefined or null whenever the status is not successful.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.References
{
    /// <summary>
    /// Utility class to factor out the common code for providing the various variable references by providing a method 
    /// to fetch the VariableType attribute of the specified parameter and a method to build the reference given 
    /// all of the needed key values.
    /// </summary>
    public class VariableReferenceProviderUtility
    {
        /// <summary>
        /// Maps the variable type to the node type and the default node's type.
        /// </summary>
        private static readonly IDictionary<VariableTypeEnum, NodeType> _variableTypeEnumToNodeTypeMap = new Dictionary<VariableTypeEnum, NodeType>()
        {
            {VariableTypeEnum.Float, new NodeType(typeof(VariableType), typeof(ArithmeticVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Integer, new NodeType(typeof(VariableType), typeof(ArithmeticVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.UnsignedInteger, new NodeType(typeof(VariableType), typeof(ArithmeticVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Double, new NodeType(typeof(VariableType), typeof(ArithmeticVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Visible, new NodeType(typeof(VariableType), typeof(StringVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Ascii, new NodeType(typeof(VariableType), typeof(StringVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.PackedAscii, new NodeType(typeof(VariableType), typeof(StringVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Password,  new NodeType(typeof(VariableType), typeof(StringVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.HartDate,  new NodeType(typeof(VariableType), typeof(StringVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Enumerated, new NodeType(typeof(VariableType), typeof(EnumeratedVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.BitEnumerated, new NodeType(typeof(VariableType), typeof(BitEnumeratedVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Index, new NodeType(typeof(VariableType), typeof(IndexVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Date, new NodeType(typeof(VariableType), typeof(DateVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.TimeValue, new NodeType(typeof(VariableType), typeof(DateVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.TimeValueFormat, new NodeType(typeof(VariableType), typeof(DateVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.DateTime, new NodeType(typeof(VariableType), typeof(DateVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Time, new NodeType(typeof(VariableType), typeof(TimeVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Octet, new NodeType(typeof(VariableType), typeof(ByteArrayVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.BitString, new NodeType(typeof(VariableType), typeof(ByteArrayVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Boolean, new NodeType(typeof(VariableType), typeof(BooleanVariableNode), typeof(HasComponent)) },
            {VariableTypeEnum.Bit, new NodeType(typeof(VariableType), typeof(BitVariableNode), typeof(HasComponent)) },
        };

        /// <summary>
        /// Requests exactly one attribute. A failed request returns the call-level status, and a
        /// failed attribute returns that attribute's own status; in both cases attributeValue stays
        /// Undefined.
        /// </summary>
        public static Status TryGetVariableTypeAttribute(IConfigurationManager configurationManager, WorkspaceHandle workspaceHandle, Reference reference, CallContext callContext, out VariableTypeEnum attributeValue)
        {
            Status returnStatus;
            
            // With a single specifier the result list is expected to hold exactly one entry, which
            // the Single call below depends on.
            var specifiers = new List<AttributeSpecifier>() { new AttributeSpecifier((AttributeNameEnum)AttributeNameEnum.VariableType) };
            var attributeResults = ConfigurationSynchronousWrapper.GetAttributes(configurationManager, reference, workspaceHandle, specifiers, callContext);
            
            // Set on every path so the out parameter is assigned even when the request fails.
            attributeValue = VariableTypeEnum.Undefined;

            if (attributeResults.Status.IsSuccessful)
            {
                // Single throws InvalidOperationException if the result list is empty or holds
                // more than one entry.
                var attributeResult = attributeResults.AttributeResults.Single();
                if (attributeResult.Status.IsSuccessful)
                {
                    // The unboxing cast needs Value to be a boxed VariableTypeEnum or its
                    // underlying integer type, or it throws InvalidCastException.
                    attributeValue = (VariableTypeEnum)attributeResult.Value;
                    returnStatus = new Status(null, StatusType.Warning, true);
                }
                else
                {
                    returnStatus = attributeResult.Status;
                }
            }
            else
            {
                returnStatus = attributeResults.Status;
            }

            return returnStatus;
        }

        /// <summary>
        /// A variableType missing from the map, such as Undefined left by a failed attribute read,
        /// gives Bad_InvalidArgument and a null validRefInfo. No exception is raised for that case.
        /// </summary>
        public static Status TryBuildVariableReference(Reference reference, IConfigurationManager configurationManager, IAccessControlNode deviceNode, WorkspaceHandle workspaceHandle, string browseName, bool isUnderReview, bool noMethods, bool useValidityForVisibility, Type baseReferenceType, VariableTypeEnum variableType, out ReferenceInfo validRefInfo)
        {
            Status returnStatus;
            validRefInfo = null;

            NodeType nodeType;
            // Example: Float, Integer, UnsignedInteger and Double all map to
            // ArithmeticVariableNode, while Enumerated maps to EnumeratedVariableNode; every entry
            // holds VariableType as the type definition.
            if (!_variableTypeEnumToNodeTypeMap.TryGetValue(variableType, out nodeType))
            {     
                returnStatus = new Status(StatusCodes.InformationModelStatus.Bad_InvalidArgument, StatusType.Warning);
            }
            else
            {
                // Create a new nodeType using the specified baseReferenceType.
                nodeType = new NodeType(nodeType.ParamTypeDifinitionType, nodeType.ParamNodeType, baseReferenceType);

                // After the build, the flags are added to NodeInfo.Data under IsUnderReview,
                // ParamNoMethodsKey and ParamUseValidtyForVisibilityKey. Data must work as an
                // IDictionary<string, object>, and Add throws if one of those keys is already
                // present.
                validRefInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(reference, configurationManager,
                    deviceNode, browseName, nodeType, workspaceHandle);

                ((IDictionary<string, object>)validRefInfo.NodeInfo.Data).Add("IsUnderReview", isUnderReview);
                ((IDictionary<string, object>)validRefInfo.NodeInfo.Data).Add("ParamNoMethodsKey", noMethods);
                ((IDictionary<string, object>)validRefInfo.NodeInfo.Data).Add("ParamUseValidtyForVisibilityKey", useValidityForVisibility);

                // Success uses the same null-code status form as the attribute read, so callers
                // can check both results the same way.
                returnStatus = new Status(null, StatusType.Warning, true);
            }
            return returnStatus;
        }
    }
}
