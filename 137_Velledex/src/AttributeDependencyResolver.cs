/*
 * Works out which items one attribute of a referenced item depends on, by having an attribute
 * resolver read that attribute so the call context's dependency recorder captures what was read.
 * Create takes the attribute name from the node's AttributeNameItem value, builds an attributes
 * specifier, uses only the first resolver the locator returns and reads the attributes through it.
 * A failing status is logged unless it is a plant-not-available communication status, and in
 * either case resolution goes on. The recorded dependencies, plus the node's own reference for
 * Relations or Dependencies, go to the injected call action factory, whose result is returned.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A dependency resolver capable of resolving dependencies for attributes.
/// </summary>
public class AttributeDependencyResolver : IActionSource
{
    /// <summary>
    /// Queried on every Create call for the resolvers that can serve the requested attribute.
    /// </summary>
    private readonly IAttributeResolverLocator attributeResolverLocator;
    private readonly ILogger logger;
    private readonly ICallActionFactory relatedDependencyResolver;

    /// <summary>
    /// Initializes a new instance of the <see cref="AttributeDependencyResolver"/> class.
    /// </summary>
    /// <param name="attributeResolverLocator"> The attribute Resolver Locator. </param>
    /// <param name="logger"> An ILogger component for logging information, warning, and errors. </param>
    /// <param name="relatedDependencyResolver"> A related dependency resolver. </param>
    public AttributeDependencyResolver(IAttributeResolverLocator attributeResolverLocator, ILogger logger, ICallActionFactory relatedDependencyResolver)
    {
        if (attributeResolverLocator == null)
        {
            throw new ArgumentNullException("attributeResolverLocator");
        }

        if (relatedDependencyResolver == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        // Actions starts with one AttributeNameItem holding the default attribute name, and
        // AttributeNameItem equality compares only that name.
        this.Actions = new List<ReferenceValue>()
        {
            new AttributeNameItem(),
        };

        this.attributeResolverLocator = attributeResolverLocator;
        this.logger = logger;
        this.relatedDependencyResolver = relatedDependencyResolver;
    }

    /// <summary>
    /// Gets or sets the dependency relations handled by this resolver.
    /// </summary>
    public IEnumerable<ReferenceValue> Actions { get; set; }

    /// <inheritdoc/>
    public ReferenceItemLists Create(ICallContextManager contextManager, ItemIdentity referenceNode, CallHandleContext callHandleContext)
    {
        if (referenceNode == null)
        {
            throw new ArgumentNullException("dataId");
        }

        // The node's Value must be an AttributeNameItem, otherwise the cast throws
        // InvalidCastException.
        var attributeNameEnum = ((AttributeNameItem)referenceNode.Value).AttributeName;

        // Find the correct dependecies for this request from the DD
        var attributeSpecifierList = new List<AttributeSpecifier>() { new AttributeSpecifier(attributeNameEnum) };

        // The node's Reference must be a DdItemReferenceIdentifier for this cast to succeed.
        var getAttributesSpecifier = new GetAttributesSpecifier((DdItemReferenceIdentifier)referenceNode.Reference, referenceNode.Workspace, attributeSpecifierList, callHandleContext.Context);

        EddAttributesSpecifier requestSpecifier = new EddAttributesSpecifier(getAttributesSpecifier.DdItemReferenceIdentifier, getAttributesSpecifier.Attributes, callHandleContext);

        var resolverReferences = this.attributeResolverLocator.GetAttributeResolvers(requestSpecifier);

        var callContext = contextManager.GetCallContext(callHandleContext.CallHandle);

        // Only the first resolver is used; an empty result throws ArgumentOutOfRangeException
        // here.
        var resultReference = resolverReferences.ElementAt(0);

        // Retrieve the attributes from the attribute resolver so that the dependencies get recorded.
        var attributeResults = resultReference.AttributeResolver.GetAttributes(resultReference.EddAttributesSpecifier, callHandleContext);

        // Only the first result's status is checked, and an empty result sequence makes First
        // throw InvalidOperationException.
        var status = attributeResults.First().Status;
        if (!status.IsSuccessful)
        {
            // A status is logged when its StatusData is not a CommonStatus, or is any CommonStatus
            // other than Communication_PlantNotAvailable, so a plant that is merely unreachable
            // leaves no log entry.
            if (!(status.StatusData is CommonStatus) || (CommonStatus)status.StatusData != CommonStatus.Communication_PlantNotAvailable)
            {
                var message = new LogEntry(
                    $"Bad status when trying to resolve dependencies - dependency count - [{callContext.DependencyRecorder.DependencyList.Count()}]",
                    new List<string>()
                    {
                        "General",
                        "Configuration",
                    },
                    new Dictionary<string, object>()
                    {
                        { "Status", status },
                    });

                this.logger.Log(message);
            }
        }

        // ToList makes a new list, so the additions below do not change the recorder's own list.
        var dependencyList = callContext.DependencyRecorder.DependencyList.ToList();

        // Relations adds the node's reference as it is, Dependencies adds its full form, and any
        // other attribute name adds nothing; both branches need the reference to be an
        // IdedValueItemReferenceIdentifier.
        if (attributeNameEnum == AttributeNameEnum.Relations)
        {
            dependencyList.Add((IdedValueItemReferenceIdentifier)referenceNode.Reference);
        }
        else if (attributeNameEnum == AttributeNameEnum.Dependencies)
        {
            dependencyList.Add(((IdedValueItemReferenceIdentifier)referenceNode.Reference).ToFullReferenceIdentifier());
        }

        // The combined list is handed to the factory, and its result is returned as it is.
        return this.relatedDependencyResolver.CreateCallAction(contextManager, callHandleContext, dependencyList, false, this.logger);
    }
}
