using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// Browses the model below a node for its top level functional groups, parameters, actions, templates and relations.
/// </summary>
public class ClientModelBrowser
{
  private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;
  private readonly IParameterFactory parameterFactory;
  private readonly BaseNode baseNode;
  private readonly ILogger logger;
  private readonly IModelContext modelContext;
  private readonly IActionFactory actionFactory;
  private readonly IUnitRelationFactory unitRelationFactory;
  private readonly IRefreshRelationFactory refreshRelationFactory;
  private readonly SystemId systemId;
  private readonly IDdTemplateFactory ddTemplateFactory;


  /// <summary>Initializes a new instance of the <see cref="ClientModelBrowser" /> class.</summary>
  /// <param name="topLevelFunctionalGroupFactory">The top level functional group factory.</param>
  /// <param name="parameterFactory">The parameter factory.</param>
  /// <param name="logger">The logger.</param>
  /// <param name="modelContext">The model context.</param>
  /// <param name="baseNode">The base node.</param>
  /// <param name="actionFactory">The action factory.</param>
  /// <param name="templateFactory">The template factory.</param>
  /// <param name="unitRelationFactory">The unit relation factory.</param>
  /// <param name="refreshRelationFactory">The refresh relation factory.</param>
  /// <param name="systemId">SystemId of this node</param>
  /// <exception cref="System.ArgumentNullException">
  /// topLevelFunctionalGroupFactory cannot be null.
  /// or
  /// parameterFactory cannot be null.
  /// or
  /// baseNode cannot be null.
  /// or
  /// logger cannot be null.
  /// or
  /// modelContext cannot be null.
  /// or
  /// unitRelationFactory cannot be null.
  /// or
  /// refreshRelationFactory cannot be null.
  /// </exception>
  public ClientModelBrowser(ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, ILogger logger, IModelContext modelContext, BaseNode baseNode, IActionFactory actionFactory, IDdTemplateFactory templateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory, SystemId systemId)
  {
    if (topLevelFunctionalGroupFactory == null)
    {
      throw new ArgumentNullException("topLevelFunctionalGroupFactory", "topLevelFunctionalGroupFactory cannot be null.");
    }

    if (parameterFactory == null)
    {
      throw new ArgumentNullException("parameterFactory", "parameterFactory cannot be null.");
    }

    if (baseNode == null)
    {
      throw new ArgumentNullException("baseNode", "baseNode cannot be null.");
    }

    if (logger == null)
    {
      throw new ArgumentNullException("logger", "logger cannot be null.");
    }

    if (modelContext == null)
    {
      throw new ArgumentNullException("modelContext", "modelContext cannot be null.");
    }

    if (unitRelationFactory == null)
    {
      throw new ArgumentNullException("unitRelationFactory", "unitRelationFactory cannot be null.");
    }

    if (refreshRelationFactory == null)
    {
      throw new ArgumentNullException("refreshRelationFactory", "refreshRelationFactory cannot be null.");
    }


    this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
    this.parameterFactory = parameterFactory;
    this.baseNode = baseNode;
    this.logger = logger;
    this.modelContext = modelContext;
    this.actionFactory = actionFactory;
    this.unitRelationFactory = unitRelationFactory;
    this.refreshRelationFactory = refreshRelationFactory;
    this.systemId = systemId;
    this.ddTemplateFactory = templateFactory;
  }

  /// <summary>
  /// Gets the top level functional groups.
  /// </summary>
  /// <returns>
  /// A list of Top Level Device Containers.
  /// </returns>
  public virtual ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups()
  {
    // Unlike the other getters, this browses directly from the base node, not under a named set
    // folder.
    var topLevelFunctionalGroupListResult = this.baseNode.BrowseNodes<ITopLevelFunctionalGroup>(new TargetFilter(new TopLevelFunctionalGroupType()), this.topLevelFunctionalGroupFactory.CreateTopLevelFunctionalGroup);

    return topLevelFunctionalGroupListResult;
  }


  /// <summary>
  /// Gets all parameters from the ParameterSet branch of the model.
  /// </summary>
  /// <returns>All the parameters from the ParameterSet branch of the model.</returns>
  public ResultList<IParameter> GetParameters()
  {
    ResultList<IParameter> resultList = new ResultList<IParameter>();
    SingleResult<Node> refToNodeParameterSet = this.baseNode.ReadNode(this.baseNode.NodeId, "ParameterSet");
    // Everything is collected under the "ParameterSet" child of the base node. If it cannot be
    // read, the caller gets an empty list with a failure status.
    if (refToNodeParameterSet.Status.IsSuccessful)
    {
      resultList = this.RecursiveGetAllParameters(refToNodeParameterSet.Data, this.modelContext, this.systemId);
    }
    else
    {
      resultList = new ResultList<IParameter>();
      resultList.SetStatusFailure(refToNodeParameterSet.Status, ClientStatus.Unknown);
    }
    return resultList;
  }

  /// <summary>
  /// Middle function of get parameters.
  /// This allows us to recursively call children when needed.
  /// </summary>
  /// <param name="nodeToCheck">The node to get parameters of and recursively call</param>
  /// <param name="context">The model context.</param>
  /// <param name="deviceId">The device identifier.</param>
  /// <returns>Returns parameters</returns>
  private ResultList<IParameter> RecursiveGetAllParameters(Node nodeToCheck, IModelContext context, SystemId deviceId)
  {
    ResultList<IParameter> resultList = new ResultList<IParameter>();
    // Only VariableType nodes become parameters. Any other type is treated as a folder and walked,
    // whether or not it holds any variables.
    switch (nodeToCheck.TypeDefinition)
    {
      case VariableType t:
        IParameter parameter = this.parameterFactory.CreateParameter(nodeToCheck, context, deviceId);
        resultList.AddSingleResult(new SingleResult<IParameter>(parameter));
        break;
      default:
        // Turns the node's full browse path into a path relative to the base node, which is the
        // form BrowseNodesAt expects. Every node reached here lies below the base node, so its
        // path starts with the base path. For example, a base path "Dev1" and a node path
        // "Dev1/ParameterSet/Grp" give "/ParameterSet/Grp". A node path shorter than the base path
        // would make Substring throw.
        string browsePath = nodeToCheck.BrowsePath.Substring(this.baseNode.BrowsePath.Length);
        // Passes this method as the factory, so each child becomes its own nested ResultList. That
        // child recursion repeats once for every sub-folder level. NullFilter lets folders through
        // as well as variables, which is what allows the walk to go deeper.
        var childParameters = this.baseNode.BrowseNodesAt<ResultList<IParameter>>(new NullFilter(), this.RecursiveGetAllParameters, browsePath);
        if (childParameters.Status.IsSuccessful)
        {
          foreach (SingleResult<ResultList<IParameter>> siblingResultOfDepth in childParameters.ItemsList)
          {
            // A failed child becomes one failed item in the list instead of failing the whole
            // list. This way, parameters from its siblings are still returned.
            if (!siblingResultOfDepth.Status.IsSuccessful)
            {
              resultList.AddSingleResult(new SingleResult<IParameter>(siblingResultOfDepth.Status, ClientStatus.Unknown));
            }
            else if (!siblingResultOfDepth.Data.Status.IsSuccessful)
            {
              resultList.AddSingleResult(new SingleResult<IParameter>(siblingResultOfDepth.Data.Status, ClientStatus.Unknown));
            }
            else
            {
              foreach (SingleResult<IParameter> parameterSingleResult in siblingResultOfDepth.Data.ItemsList)
              {
                resultList.AddSingleResult(parameterSingleResult);
              }
            }
          }
        }
        else
        {
          // Logged here because the caller only gets the status. The node and status are attached
          // to the entry so the browse can be traced.
          LogEntry logEntry = new LogEntry($"An Unsuccessful browse call occurred in RecursiveGetAllParameters when trying to get children of node ID {nodeToCheck.NodeId} at browse path {nodeToCheck.BrowsePath}", new List<string>() { "General", "Client" }, new Dictionary<string, object>() { { "Node", nodeToCheck }, { "status", childParameters.Status } }, System.Diagnostics.TraceEventType.Error);
          this.logger.Log(logEntry);
          // When the children of this node cannot be listed, the whole result for this level is
          // marked failed and holds no items.
          resultList.SetStatusFailure(childParameters.Status, ClientStatus.Unknown);
        }
        break;
    }
    return resultList;
  }
  /// <summary>
  /// Gets the Parameters from specified sub-directories in the model.  Sub-directories may be provided
  /// to limit the search to specific subsets of the model.
  /// Ex: An input value of {"A", "B"} will search "ParameterSet/A" and "ParameterSet/B" sub-directories for paramters.
  /// </summary>
  /// <param name="subPaths">Sub-directory paths withing the model.</param>
  /// <returns>A list with one result per sub-directory path.</returns>
  public ResultList<IParameter> GetParametersByPaths(IEnumerable<string> subPaths)
  {
    var resultList = new ResultList<IParameter>();
    // Gives one result per path, in input order. A duplicate path is read again, and an empty
    // sequence gives an empty list.
    foreach (string singlePath in subPaths)
    {
      resultList.AddSingleResult(GetParameterByPath(singlePath));
    }

    return resultList;
  }

  /// <summary>
  /// Gets the Parameter identified by the reference identifier, when the base node is a view.
  /// </summary>
  /// <param name="subPath">The reference identifier of the parameter.</param>
  /// <returns>The parameter, or a failure result.</returns>
  public SingleResult<IParameter> GetParameter(Velledex.CCS.Common.Data.ReferenceIdentifier.IdedValueItemReferenceIdentifier subPath)
  {
    SingleResult<IParameter> result = null;
    SingleResult<Node> subPathParameterResult = null;
    if (this.baseNode is IView)
    {
      subPathParameterResult = (this.baseNode as View).ReadParameterNode(this.baseNode.NodeId, subPath);
    }
    else
    {
      // Reading by reference identifier needs a view base node. Any other base returns
      // InterfaceNotSupported with no status and no read.
      return new SingleResult<IParameter>(null, ClientStatus.InterfaceNotSupported);
    }

    if (subPathParameterResult.Status.IsSuccessful)
    {
      // A node that is found but is not a variable does not count as a parameter. It is reported
      // as InterfaceNotSupported, not as a failed read.
      switch (subPathParameterResult.Data.TypeDefinition)
      {
        case VariableType t:
          result = new SingleResult<IParameter>(this.parameterFactory.CreateParameter(subPathParameterResult.Data, this.modelContext, this.systemId));
          break;
        default:
          result = new SingleResult<IParameter>(null, ClientStatus.InterfaceNotSupported);
          break;
      }
    }
    else
    {
      // A failed read is reported as FailNoDevice and carries the read status.
      result = new SingleResult<IParameter>(subPathParameterResult.Status, ClientStatus.FailNoDevice);
    }

    return result;
  }



  /// <summary>
  /// Gets the Parameter for the specified sub-directory in the model.
  /// </summary>
  /// <param name="subPath">Sub-directory path within the model.</param>
  /// <returns>The parameter found at the sub-directory path.</returns>
  public SingleResult<IParameter> GetParameterByPath(string subPath)
  {
    // Leading '/' and '\' are stripped so the joined path never starts with a double separator.
    // For example, "/A/B" and "\A/B" both become "ParameterSet/A/B". Separators inside the path
    // are left as they are. A null subPath throws.
    string trimmedPath = subPath.TrimStart(new char[] { '/', '\\' });
    string formattedPath = $"ParameterSet/{trimmedPath}";
    return this.baseNode.ReadNodeAs<IParameter, VariableType>(this.parameterFactory.CreateParameter, this.baseNode.NodeId, formattedPath);
  }

  /// <summary>
  /// Gets the actions.
  /// </summary>
  /// <returns>Returns a list of actions</returns>
  public ResultList<IAction> GetActions()
  {
    var filter = new TargetFilter(new ActionType());
    // The "ActionSet" folder name must match the prefix used in GetActionByPath. If it does not,
    // the two lookups cover different parts of the model.
    return this.baseNode.BrowseNodesAt<IAction>(filter, this.actionFactory.CreateActionFromNode, "ActionSet");
  }

  /// <summary>
  /// Gets the Actions from specified sub-directories in the model.  Sub-directories may be provided
  /// to limit the search to specific subsets of the model.
  /// Ex: An input value of {"A", "B"} will search "ActionSet/A" and "ActionSet/B" sub-directories for actions.
  /// </summary>
  /// <param name="subPaths">Sub-directory paths withing the model.</param>
  /// <returns>A list with one result per sub-directory path.</returns>
  public ResultList<IAction> GetActionsByPaths(IEnumerable<string> subPaths)
  {
    var resultList = new ResultList<IAction>();
    foreach (string singlePath in subPaths)
    {
      resultList.AddSingleResult(GetActionByPath(singlePath));
    }

    return resultList;
  }

  /// <summary>
  /// Gets the Action from the specified sub-directory in the model.
  /// 
  /// Please see GetActionsByPaths for additional supporting details.
  /// </summary>
  /// <param name="subPath">The sub-directory path within the model.</param>
  /// <returns>The action found at the sub-directory path.</returns>
  public SingleResult<IAction> GetActionByPath(string subPath)
  {
    string trimmedPath = subPath.TrimStart(new char[] { '/', '\\' });
    string formattedPath = $"ActionSet/{trimmedPath}";
    return this.baseNode.ReadNodeAs<IAction, ActionType>(this.actionFactory.CreateActionFromNode, this.baseNode.NodeId, formattedPath);
  }

  /// <summary>
  /// Gets the templates.
  /// </summary>
  /// <returns>Returns a list of Templates</returns>
  public ResultList<IDdTemplate> GetDdTemplates()
  {
    var filter = new TargetFilter(new DdTemplateType());
    // The "TemplateSet" folder name must match the prefix in GetDdTemplateByPath.
    return this.baseNode.BrowseNodesAt<IDdTemplate>(filter, this.ddTemplateFactory.CreateDdTemplate, "TemplateSet");
  }

  /// <summary>
  /// Gets the Templates from specified sub-directories in the model.  Sub-directories may be provided
  /// to limit the search to specific subsets of the model.
  /// Ex: An input value of {"A", "B"} will search "TemplateSet/A" and "TemplateSet/B" sub-directories for templates.
  /// </summary>
  /// <param name="subPaths">Sub-directory paths withing the model.</param>
  /// <returns>A list with one result per sub-directory path.</returns>
  public ResultList<IDdTemplate> GetDdTemplatesByPaths(IEnumerable<string> subPaths)
  {
    var resultList = new ResultList<IDdTemplate>();
    foreach (string singlePath in subPaths)
    {
      resultList.AddSingleResult(GetDdTemplateByPath(singlePath));
    }

    return resultList;
  }

  /// <summary>
  /// Gets the Template from the specified sub-directory in the model.
  /// 
  /// Please see GetDdTemplatesByPaths for additional supporting details.
  /// </summary>
  /// <param name="subPath">The sub-directory path within the model.</param>
  /// <returns>The template found at the sub-directory path.</returns>
  public SingleResult<IDdTemplate> GetDdTemplateByPath(string subPath)
  {
    string trimmedPath = subPath.TrimStart(new char[] { '/', '\\' });
    string formattedPath = $"TemplateSet/{trimmedPath}";
    return this.baseNode.ReadNodeAs<IDdTemplate, DdTemplateType>(this.ddTemplateFactory.CreateDdTemplate, this.baseNode.NodeId, formattedPath);
  }

  /// <summary>
  /// Gets the unit relations.
  /// </summary>
  /// <returns>Returns a list of Unit Relations</returns>
  public ResultList<IUnitRelation> GetUnitRelations()
  {
    var filter = new TargetFilter(new UnitRelationType());
    // Only nodes of UnitRelationType under "UnitRelationSet" are returned. Other nodes in that
    // folder are filtered out.
    return this.baseNode.BrowseNodesAt<IUnitRelation>(filter, this.unitRelationFactory.CreateUnitRelation, "UnitRelationSet");
  }

  /// <summary>
  /// Gets the refresh relations.
  /// </summary>
  /// <returns>Returns a list of Refresh Relations</returns>
  public ResultList<IRefreshRelation> GetRefreshRelations()
  {
    var filter = new TargetFilter(new RefreshRelationType());
    // Only nodes of RefreshRelationType under "RefreshRelationSet" are returned.
    return this.baseNode.BrowseNodesAt<IRefreshRelation>(filter, this.refreshRelationFactory.CreateRefreshRelation, "RefreshRelationSet");
  }
}
