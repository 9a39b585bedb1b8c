/*
 * Works out the dependencies of the children of a typed attribute. Create maps the keyword of the
 * node's AttributeKey to a child item type, appends an element of that type with index 0 to the
 * node's attribute access key, and asks the reference list builder for the children under the
 * resulting identifier, so the call context's dependency recorder captures what was read. A
 * failing status is always logged, with no status exempt, and resolution carries on. The recorded
 * dependencies are then passed to the injected call action factory, whose result is returned. The
 * keyword map is filled once in the constructor and only read after that.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A dependency resolver capable of resolving dependencies for the children of a typed attribute.
/// </summary>
public class ReferenceListDependencyResolver : IActionSource
{
    private readonly IReferenceListBuilder referenceListBuilder;
    private readonly ILogger logger;
    /// <summary>
    /// Holds 25 entries, and the names on the two sides do not always match: Method_Type maps to
    /// Action and Member_Type maps to CompoundClassMember.
    /// </summary>
    private readonly IDictionary<AttributeKeyword, ItemTypeEnum> keywordToItemTypeConversionMap;
    private readonly ICallActionFactory relatedDependencyResolver;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceListDependencyResolver"/> class.
    /// </summary>
    /// <param name="referenceListBuilder"> The reference list builder. </param>
    /// <param name="logger"> An ILogger component for logging information, warning, and errors. </param>
    /// <param name="relatedDependencyResolver"> A related dependency resolver. </param>
    public ReferenceListDependencyResolver(IReferenceListBuilder referenceListBuilder, ILogger logger, ICallActionFactory relatedDependencyResolver)
    {
        if (referenceListBuilder == null)
        {
            throw new ArgumentNullException("referenceListBuilder");
        }

        if (relatedDependencyResolver == null)
        {
            throw new ArgumentException("RelationsDependencyResolver");
        }

        this.referenceListBuilder = referenceListBuilder;
        this.logger = logger;
        this.relatedDependencyResolver = relatedDependencyResolver;
        // Maps each typed attribute keyword to the item type of its children. A keyword missing
        // from this map makes Create throw KeyNotFoundException, so a new typed
        // keyword needs an entry here.
        this.keywordToItemTypeConversionMap = new Dictionary<AttributeKeyword, ItemTypeEnum>()
        {
            { AttributeKeyword.Variable_Type, ItemTypeEnum.Variable },
            { AttributeKeyword.Value_Array_Type, ItemTypeEnum.ValueArray },
            { AttributeKeyword.Collection_Type, ItemTypeEnum.Collection },
            { AttributeKeyword.Command_Type, ItemTypeEnum.Command },
            { AttributeKeyword.Block_Type, ItemTypeEnum.Block },
            { AttributeKeyword.Method_Type, ItemTypeEnum.Action },
            { AttributeKeyword.Record_Type, ItemTypeEnum.Record },
            { AttributeKeyword.Array_Type, ItemTypeEnum.Array },
            { AttributeKeyword.Edit_Display_Type, ItemTypeEnum.EditDisplay },
            { AttributeKeyword.Variable_List_Type, ItemTypeEnum.VariableList },
            { AttributeKeyword.Menu_Type, ItemTypeEnum.Menu },
            { AttributeKeyword.Member_Type, ItemTypeEnum.CompoundClassMember },
            { AttributeKeyword.List_Type, ItemTypeEnum.List },
            { AttributeKeyword.File_Type, ItemTypeEnum.File },
            { AttributeKeyword.CommandEditType, ItemTypeEnum.CommandEdit },
            { AttributeKeyword.CollectionEditType, ItemTypeEnum.CollectionEdit },
            { AttributeKeyword.ArrayEditType, ItemTypeEnum.ArrayEdit },
            { AttributeKeyword.VariableEditType, ItemTypeEnum.VariableEdit },
            { AttributeKeyword.BlockEditType, ItemTypeEnum.BlockEdit },
            { AttributeKeyword.MethodEditType, ItemTypeEnum.MethodEdit },
            { AttributeKeyword.RecordEditType, ItemTypeEnum.RecordEdit },
            { AttributeKeyword.ValueArrayEditType, ItemTypeEnum.ValueArrayEdit },
            { AttributeKeyword.ListEditType, ItemTypeEnum.ListEdit },
            { AttributeKeyword.FileEditType, ItemTypeEnum.FileEdit },
            { AttributeKeyword.MenuEditType, ItemTypeEnum.MenuEdit },
        };

        // Actions starts with one AttributeKey created with its default constructor.
        this.Actions = new List<ReferenceValue>()
        {
            new AttributeKey(),
        };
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

        // Filled in order: first the attribute access key's elements, then one element for the
        // child type.
        var subscriptionPropertiesDataIdElementList = new List<ReferenceIdentifierElement>();

        // The node's Value must be an AttributeKey, otherwise the cast throws
        // InvalidCastException.
        var attributeKeyword = ((AttributeKey)referenceNode.Value).Keyword;
        // The indexer finds the child type for the keyword; for example, Menu_Type gives
        // ItemTypeEnum.Menu.
        ItemTypeEnum itemType = this.keywordToItemTypeConversionMap[attributeKeyword];

        // The node's Reference must be an IdedItemReferenceIdentifier, because its access key
        // elements start the new path.
        subscriptionPropertiesDataIdElementList.AddRange(((IdedItemReferenceIdentifier)referenceNode.Reference).AttributeAccessKey.KeyElements);
        // For access key elements [A, B] and Menu_Type, the list becomes [A, B, (Menu, 0)].
        subscriptionPropertiesDataIdElementList.Add(new ReferenceIdentifierElement(itemType, 0));

        var subscriptionPropertiesCompoundKey = new CompoundKey(subscriptionPropertiesDataIdElementList);
        // The identifier carries the child item type together with the extended key.
        var subscriptionPropertiesIdentifier = new AttributeKeywordReferenceIdentifier(itemType, subscriptionPropertiesCompoundKey);

        var callContext = contextManager.GetCallContext(callHandleContext.CallHandle);

        // Retrieve the children so that the dependencies get recorded.
        GetChildrenSpecifier getChildrenSpecifier = new GetChildrenSpecifier(subscriptionPropertiesIdentifier, referenceNode.Workspace, callHandleContext.Context);
        // The children are not used themselves; this call is made only so the recorder captures
        // the dependencies it reads.
        var childrenResult = this.referenceListBuilder.GetChildren(getChildrenSpecifier, callHandleContext);

        // Unlike the attribute resolver, every unsuccessful status is logged, and the method
        // carries on instead of returning.
        if (!childrenResult.Status.IsSuccessful)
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
                    { "Status", childrenResult.Status },
                });

            this.logger.Log(message);
        }

        // This is read after GetChildren so that it includes what that call recorded, and ToList
        // copies it into a new list.
        List<IdedValueItemReferenceIdentifier> deps = callContext.DependencyRecorder.DependencyList.ToList();
        // The factory's result is returned as it is.
        return this.relatedDependencyResolver.CreateCallAction(contextManager, callHandleContext, deps, false, this.logger);
    }
}
