/*
 * Exposes an edit display node's bookmark, label, help text, validity and visibility as typed
 * SingleResult values. The constructor wraps each node property in a lambda and passes it to the
 * result converter with the model context and system id. It keeps each returned object. Each
 * getter then asks the same converter to turn its stored object into a string or bool result. All
 * other layout behaviour comes from the ContentUidLayout base, which receives every constructor
 * argument.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Implementation of IUidEditDisplay
/// </summary>
public class UidEditDisplayLayout :
    ContentUidLayout<IUidEditDisplayContent>
    , IUidEditDisplay
{
    /// <summary>
    /// Opaque converter objects, one per node property, typed object. Display name, description and
    /// bookmark are read back as string, and validity and visibility as bool.
    /// </summary>
    private readonly object UidDisplayName;
    private readonly object UidDescription;
    private readonly object UidValidity;
    private readonly object UidVisibility;
    private readonly object UidBookmark;

    /// <summary>
    /// The base constructor runs before this body, so GetResultConverter can be used there.
    /// </summary>
    public UidEditDisplayLayout(
                          EditDisplayT underlyingNode,
                          IActivityManager activityManager,
                          ISubscriptionActivityManager subscriptionActivityManager,
                          IModelContext modelContext,
                          IBaseTFactory baseTFactory,
                          ILogger logger,
                          IUidResultConverter uidResultConverter,
                          IUidContentPublishMediatorProvider contentPublishMediatorProvider,
                          SystemId systemId)
        : base(
              underlyingNode,
              activityManager,
              subscriptionActivityManager,
              modelContext,
              baseTFactory,
              logger,
              uidResultConverter,
              contentPublishMediatorProvider,
              systemId)
    {
        // The lambda hands the converter a way to read node.Bookmark, not the value itself. When
        // the property is read depends on the converter.
        this.UidBookmark = this.GetResultConverter().ConvertFromFunc(
              () => underlyingNode.Bookmark,
                  modelContext,
                  systemId);
        this.UidDisplayName = this.GetResultConverter().ConvertFromFunc(
              () => underlyingNode.DisplayName,
                  modelContext,
                  systemId);
        this.UidDescription = this.GetResultConverter().ConvertFromFunc(
              () => underlyingNode.Description,
                  modelContext,
                  systemId);
        this.UidValidity = this.GetResultConverter().ConvertFromFunc(
              () => underlyingNode.Validity,
                  modelContext,
                  systemId);
        this.UidVisibility = this.GetResultConverter().ConvertFromFunc(
              () => underlyingNode.Visibility,
              modelContext,
              systemId);
    }

    /// <summary>
    /// Access to the Bookmark of a Ui.
    /// </summary>
    public override SingleResult<string> GetBookmark()
    {
        // Overrides the base bookmark access, so the value comes from the converter object built
        // in the constructor.
        return this.GetResultConverter().ConvertToSingleResult<string>(this.UidBookmark);
    }

    #region [ IUidEditDisplay implementation ]

    /// <summary>
    /// Access to the Label of a Ui. 
    /// </summary>
    public SingleResult<string> GetLabel()
    {
        // The label is backed by the node's DisplayName.
        return this.GetResultConverter().ConvertToSingleResult<string>(this.UidDisplayName);
    }

    /// <summary>
    /// Access to the Description of a Ui. 
    /// </summary>
    public SingleResult<string> GetHelp()
    {
        // The help text is backed by the node's Description.
        return this.GetResultConverter().ConvertToSingleResult<string>(this.UidDescription);
    }

    /// <summary>
    /// Access to the Validity of a Ui. 
    /// </summary>
    public SingleResult<bool> GetValidity()
    {
        // Uses the same converter as the constructor, with bool as the target type.
        return this.GetResultConverter().ConvertToSingleResult<bool>(this.UidValidity);
    }

    /// <summary>
    /// Access visibility of a Ui.
    /// </summary>
    public SingleResult<bool> GetVisibility()
    {
        // Visibility is converted to bool in the same way as validity.
        return this.GetResultConverter().ConvertToSingleResult<bool>(this.UidVisibility);
    }

    #endregion
}
