using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// An action a UID shows (in one of its action lists), reached from the UID node by its attribute access key, with
/// the kind of action list it is in.
/// </summary>
public class AccessKeyItem : BookmarkEntry
{
    public AccessKeyItem(string attributeAccessKey, Reference item, ActionTypeEnum actionType)
        : base(attributeAccessKey, item)
    {
        ActionType = actionType;
    }

    /// <summary>The action list the action is in (pre/post edit, refresh ...).</summary>
    public ActionTypeEnum ActionType { get; private set; }
}
