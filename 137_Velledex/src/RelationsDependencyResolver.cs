using System;
using System.Linq;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;

#region class RelationsDependencyResolver

/// <summary>
/// This class resolves the dependencies of a data item through its relations.
/// </summary>
/// <seealso cref="IActionSource" />
public class RelationsDependencyResolver : IActionSource
{
    /// <summary>
    /// Starts out holding a single StandardRelation, set by the constructor; a later SetRelations
    /// call replaces the whole sequence, and null is not rejected.
    /// </summary>
    private IEnumerable<ReferenceValue> _relations;

    /// <summary>
    /// Gets the relations.
    /// </summary>
    public IEnumerable<ReferenceValue> Actions => _relations;

    /// <summary>
    /// Sets the relations.
    /// </summary>
    /// <param name="value">The relations.</param>
    public void SetRelations(IEnumerable<ReferenceValue> value)
    {
        _relations = value;
    }

    #region Instance Variables

    /// <summary>
    /// The attribute resolver locator
    /// </summary>
    private readonly IAttributeResolverLocator attributeResolverLocator;

    /// <summary>
    /// The logger
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// The dependency evaluator
    /// </summary>
    private readonly ICallActionFactory dependencyEvaluator;

    /// <summary>
    /// The is object model dependency capture mode
    /// </summary>
    private readonly bool isObjectModelDependencyCaptureMode;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RelationsDependencyResolver"/> class.
    /// </summary>
    /// <param name="attributeResolverLocator">The attribute resolver locator.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="dependencyEvaluator">The dependency evaluator.</param>
    /// <param name="isObjectModelDependencyCaptureMode">if set to <c>true</c> [is object model dependency capture mode].</param>
    /// <exception cref="ArgumentException">dependencyEvaluator</exception>
    /// <exception cref="System.ArgumentNullException">attributeResolverLocator</exception>
    public RelationsDependencyResolver(IAttributeResolverLocator attributeResolverLocator, ILogger logger, ICallActionFactory dependencyEvaluator, bool isObjectModelDependencyCaptureMode)
    {
        if (attributeResolverLocator == null)
        {
            throw new ArgumentNullException("attributeResolverLocator");
        }

        // The logger is not checked, so a null logger passes here and only fails once a bad
        // attribute status is logged.
        if (dependencyEvaluator == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        // Every new resolver starts with exactly one StandardRelation, so the relations are never
        // empty until SetRelations replaces them.
        this.SetRelations(new List<ReferenceValue> { new StandardRelation() });

        this.attributeResolverLocator = attributeResolverLocator;
        this.logger = logger;
        this.dependencyEvaluator = dependencyEvaluator;
        this.isObjectModelDependencyCaptureMode = isObjectModelDependencyCaptureMode;
    }

    #endregion

    #region Dependency Resolution

    /// <summary>
    /// Resolves the dependencies.
    /// </summary>
    /// <param name="callContextManager">The call context manager.</param>
    /// <param name="dataElement">The data element.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// <returns>
    /// The dependency result
    /// </returns>
    /// <exception cref="ArgumentNullException">callContextManager
    /// or
    /// dataId</exception>
    /// <exception cref="ArgumentException">The data identifier is not an ided value item reference identifier.</exception>
    public ReferenceItemLists Create(ICallContextManager callContextManager, ItemIdentity dataElement, CallHandleContext callHandleContext)
    {
        if (callContextManager == null)
        {
            throw new ArgumentNullException("callContextManager");
        }

        if (dataElement == null)
        {
            throw new ArgumentNullException("dataId");
        }

        // The reference is typed loosely here; only the ided value item kind can be added to the
        // dependency list passed to the evaluator.
        var dataId = dataElement.Reference as IdedValueItemReferenceIdentifier;

        if (dataId == null)
        {
            throw new ArgumentException("RefId is not a IdedValueItemReferenceIdentifier.");
        }

        List<AttributeSpecifier> attributeSpecifiers = new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) };

        // Assumes callHandleContext is not null; it is not checked above, so a null here throws
        // NullReferenceException rather than ArgumentNullException.
        var callContext = callContextManager.GetCallContext(callHandleContext.CallHandle);

        // Debug attributes are asked for only when both the workspace is scaled and the capture
        // mode flag was set at construction; otherwise only ValidityCheck is read.
        if (callContext.Workspace is IWorkspaceCompletionNotifier && this.isObjectModelDependencyCaptureMode)
        {
            attributeSpecifiers.Add(new AttributeSpecifier(AttributeNameEnum.Debug));
        }

        // This cast throws InvalidCastException if DataId is not a DdItemReferenceIdentifier, even
        // though the ided value check above passed.
        var getAttributesSpecifier = new GetAttributesSpecifier((DdItemReferenceIdentifier)dataElement.Reference, dataElement.Workspace, attributeSpecifiers, callHandleContext.Context);

        var eddAttributesSpecifier = new EddAttributesSpecifier(getAttributesSpecifier.DdItemReferenceIdentifier, getAttributesSpecifier.Attributes, callHandleContext);

        var attributeResolverContainers = this.attributeResolverLocator.GetAttributeResolvers(eddAttributesSpecifier);

        foreach (var container in attributeResolverContainers)
        {
            // The attribute values are not used; they are read for their status and for whatever
            // the resolvers record into the call context's dependency recorder.
            var attributes = container.AttributeResolver.GetAttributes(container.EddAttributesSpecifier, callHandleContext);

            // A result that is already a list is walked as is; any other sequence is materialised
            // once so it is enumerated only a single time.
            using (var enumerator = (attributes as IList<AttributeResult> ?? attributes.ToList()).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var attributeResult = enumerator.Current;

                    // A result counts as bad only if IsSuccessful is false and its status data is
                    // not CommonStatus.Success, so a failed flag carrying Success data is not
                    // logged.
                    if (!attributeResult.Status.IsSuccessful && (!(attributeResult.Status.StatusData is CommonStatus) || (CommonStatus)attributeResult.Status.StatusData != CommonStatus.Success))
                    {
                        // The count shown is the recorder's dependencies at the time of the bad
                        // status, so it can differ between entries as later resolvers record more.
                        LogEntry log = new LogEntry(string.Format("Bad status when trying to resolve dependencies - dependency count - [{0}]", callContext.DependencyRecorder.DependencyList.Count()), categoriesToLog: new List<string> { "General", "Configuration" },
                             properties: new Dictionary<string, object>
                             {
                                 {"Status", attributeResult.Status}
                             });

                        this.logger.Log(log);
                    }
                }
            }
        }

        // Copied into a new list so that adding the item itself does not change the recorder's own
        // dependency list.
        var idedValueItemReferenceIdentifiers = callContext.DependencyRecorder.DependencyList.ToList();
        // The resolved item is always added last, after every recorded dependency, so the
        // evaluator also sees the value itself.
        idedValueItemReferenceIdentifiers.Add(dataId);

        return this.dependencyEvaluator.CreateCallAction(callContextManager, callHandleContext, idedValueItemReferenceIdentifiers, true, this.logger);
    }

    #endregion
}
#endregion
