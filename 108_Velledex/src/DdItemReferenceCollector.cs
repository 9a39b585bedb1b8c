/*
 * Flattens references that point at container DD items into the Variable and ConstantItem
 * references they hold. FilterReferences passes non-container references through unchanged and
 * hands each container to GetReferences. GetReferences chooses the Elements or Members keyword
 * from the container's runtime type and fetches the children synchronously. It keeps leaves,
 * recurses depth-first into nested containers and logs any other child type. All type checks
 * compare exact runtime types, so a subclass of a listed type is not treated as a container.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Common.Contexts;

public class DdItemReferenceCollector : IReferenceFilter
{
    #region Private State

    private readonly ILogger logger;
    /// <summary>
    /// Picks the child keyword per container type: arrays and lists are walked by Elements,
    /// collections and records by Members.
    /// </summary>
    private readonly IDictionary<AttributeKeyword, List<Type>> AttributeKeywordToAllowedTypeMapping = new Dictionary<AttributeKeyword, List<Type>> { { AttributeKeyword.Elements, new List<Type> { typeof(ValueArray), typeof(List), typeof(ReferenceArray) } }, { AttributeKeyword.Members, new List<Type> { typeof(Collection), typeof(Record) } } };
    /// <summary>
    /// Holds the same five types as the mapping values above. Every reference passed to
    /// GetReferences has passed this check, so the keyword lookup there always finds a key.
    /// </summary>
    private readonly List<Type> AllowedTypesForNextStep = new List<Type> { typeof(ValueArray), typeof(List), typeof(ReferenceArray), typeof(Collection), typeof(Record) };

    #endregion

    #region Constructor

    public DdItemReferenceCollector(ILogger logger)
    {
        this.logger = logger;
    }

    #endregion


    #region Public Methods

    public bool IsSupportedType(Type item)
    {
        // Matches by type equality, not assignability.
        return AllowedTypesForNextStep.Exists(i => i == item);
    }

    public IEnumerable<Reference> FilterReferences(IEnumerable<Reference> localReferences, IConfigurationReferenceNode node, CallContext context)
    {
        List<Reference> localVariables = new List<Reference>();
        foreach (Reference localReference in localReferences)
        {
            if (AllowedTypesForNextStep.Contains(localReference.DdItem.GetType()))
            {
                // Output keeps input order, with a container's leaves inserted depth-first where
                // the container stood.
                GetReferences(node, context, localReference, ref localVariables);
            }
            else
            {
                localVariables.Add(localReference);
            }
        }
        return localVariables;
    }

    #endregion


    #region Private Methods
    private void GetReferences(IConfigurationReferenceNode node, CallContext context, Reference childReference, ref List<Reference> referenceList)
    {
        IEnumerable<Reference> references;
        AttributeKeyword foundKeyword = AttributeKeywordToAllowedTypeMapping.Where(i => i.Value.Contains(childReference.DdItem.GetType()))
            .Select(j => j.Key)
            .FirstOrDefault();


        // If fetching children fails, the container adds nothing to the list and nothing is
        // logged.
        if (ConfigurationSynchronousWrapper.TryGetChildren(node, context, childReference, foundKeyword, out references).IsSuccessful)
        {
            foreach (Reference reference in references)
            {
                switch (reference.DdItem.GetType())
                {
                    // Variable and ConstantItem are the only leaf types kept.
                    case Type variableType when variableType == typeof(Variable) || variableType == typeof(ConstantItem):
                        referenceList.Add(reference);
                        break;

                    // A nested container is expanded in place by recursing with the same list.
                    case Type variableType when AllowedTypesForNextStep.Contains(reference.DdItem.GetType()):
                        GetReferences(node, context, reference, ref referenceList);
                        break;

                    default:
                        // This status is only attached to the log entry. The unsupported child is
                        // dropped and the walk continues with its siblings.
                        Status status = new Status(StatusCodes.InformationModelStatus.UnknownDdName, StatusType.Error, false);
                        LogEntry logEntry = new LogEntry($"Unsupported child DdItem {reference.DdItem.GetType()} found for DdItem {childReference.DdItem.GetType()} ", new List<string>() { @"General", @"Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Node", node);
                        logEntry.ExtendedProperties.Add("Status", status);
                        logger.Log(logEntry);
                        break;
                }
            }
        }
    }

    #endregion
}
