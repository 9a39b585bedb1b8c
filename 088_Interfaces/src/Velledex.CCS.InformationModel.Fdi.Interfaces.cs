/// <summary>
/// Small data holders, most of which pair a name passed to NamedItem with a configuration
/// Reference, a WorkspaceHandle, an ImsMenuStyle or a piece of text, each value set once in the
/// constructor through a private setter. Alongside them sit a Reference subtype built from a
/// DdItem, a struct pairing a flag with a BlockReference, a text and identifier pair that can be
/// compared through IEquivalent, and a specifier that bundles a topology node with subscription
/// data and a call context. WorkspaceReferenceSettings and SubscriptionSpecifier are the types
/// whose properties can still be changed after construction.
/// </summary>
public class WorkspaceReferenceItem : NamedItem
{
    public Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference Reference { get; private set; }

    public Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

    public WorkspaceReferenceItem(string name, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle) : base(name)
    {
        Reference = reference;
        WorkspaceHandle = workspaceHandle;
    }
}

public class MenuStyleItem : NamedItem
{
    public Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference Reference { get; private set; }

    public Velledex.CCS.InformationModel.Fdi.Interfaces.ImsMenuStyle MenuStyle { get; private set; }

    /// <summary>
    /// The name comes last here, unlike in WorkspaceReferenceItem, so callers must keep to this
    /// parameter order.
    /// </summary>
    public MenuStyleItem(Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, Velledex.CCS.InformationModel.Fdi.Interfaces.ImsMenuStyle menuStyle, string name) : base(name)
    {
        Reference = reference;
        MenuStyle = menuStyle;
    }
}

public class DdItemReference : Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference
{
    /// <summary>
    /// Adds no state of its own; the identifier and DdItem are handed straight to the Reference
    /// base constructor.
    /// </summary>
    public DdItemReference(Velledex.CCS.Common.Data.ReferenceIdentifier.DdItemReferenceIdentifier identifier, Velledex.CCS.Configuration.Interfaces.Items.DDItem.DdItem ddItem) : base(identifier, ddItem)
    {
    }
}

public struct BlockReferenceState
{
    public bool Flag { get; private set; }

    public Velledex.CCS.Configuration.Interfaces.Items.Reference.BlockReference BlockReference { get; private set; }

    /// <summary>
    /// Calling this() zero-initialises the backing fields first, so the auto-property setters below
    /// may run inside the struct constructor. A default instance has Flag false and a null
    /// BlockReference.
    /// </summary>
    public BlockReferenceState(bool flag, Velledex.CCS.Configuration.Interfaces.Items.Reference.BlockReference blockReference) : this()
    {
        Flag = flag;
        BlockReference = blockReference;
    }
}

public class ReferenceIdentifierPair : IEquivalent
{
    public string Text { get; private set; }

    public Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier Identifier { get; private set; }

    public ReferenceIdentifierPair(string text, Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier identifier)
    {
        Text = text;
        Identifier = identifier;
    }

    /// <summary>
    /// Two pairs are equivalent only when the argument is also a ReferenceIdentifierPair, the texts
    /// match by ordinal, case-sensitive string comparison, and the identifiers are equal by their
    /// own Equals. For example, "A" and "a" with the same identifier are not equivalent. Any other
    /// IEquivalent type, or null, yields false.
    /// </summary>
    public bool IsEquivalentTo(IEquivalent item)
    {
        ReferenceIdentifierPair other = item as ReferenceIdentifierPair;
        if (other == null)
        {
            return false;
        }

        if (Text != other.Text)
        {
            return false;
        }

        return Identifier.Equals(other.Identifier);
    }
}

public class WorkspaceReferenceSettings : NamedItem
{
    public Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference Reference { get; private set; }

    public bool IsActive { get; set; }

    public Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

    public bool IsVisible { get; set; }

    public bool IsSelected { get; set; }

    public WorkspaceReferenceSettings(string name, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle) : base(name)
    {
        Reference = reference;
        WorkspaceHandle = workspaceHandle;
        // Every new settings object starts hidden, inactive and unselected, and callers switch
        // these flags through their public setters. Reference and WorkspaceHandle stay fixed once
        // constructed.
        IsVisible = false;
        IsActive = false;
        IsSelected = false;
    }
}

public class ReferenceItem : NamedItem
{
    public Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference Reference { get; private set; }

    public ReferenceItem(Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, string name) : base(name)
    {
        Reference = reference;
    }
}

public class TitledItem : NamedItem
{
    public string Title { get; private set; }

    /// <summary>
    /// Both parameters are strings, so swapping title and name still compiles; the title comes
    /// first here.
    /// </summary>
    public TitledItem(string title, string name) : base(name)
    {
        Title = title;
    }
}

public class CaptionedItem : NamedItem
{
    public string Caption { get; private set; }

    public CaptionedItem(string caption, string name) : base(name)
    {
        Caption = caption;
    }
}

public class DescribedItem : NamedItem
{
    public string Description { get; private set; }

    /// <summary>
    /// Unlike TitledItem and CaptionedItem, the name comes before the text here, and both are
    /// strings, so a swapped argument order compiles silently.
    /// </summary>
    public DescribedItem(string name, string description) : base(name)
    {
        Description = description;
    }
}

public class SubscriptionSpecifier : Velledex.CCS.Configuration.Interfaces.Specifiers.ISpecifier
{
    /// <summary>
    /// Kept readonly and exposed only through the Context getter, so the call context cannot be
    /// replaced after construction, while the other four properties have public setters.
    /// </summary>
    private readonly Velledex.CCS.Common.Contexts.CallContext context;

    public SubscriptionSpecifier(Velledex.CCS.InformationModel.Fdi.Interfaces.ITopologyElementNode node, Velledex.CCS.Common.Subscription.Interfaces.SubscriptionId subscriptionId, Velledex.CCS.Configuration.Interfaces.IConfigurationPublishing publishing, object payload, Velledex.CCS.Common.Contexts.CallContext context)
    {
        Node = node;
        SubscriptionId = subscriptionId;
        Publishing = publishing;
        Payload = payload;
        this.context = context;
    }

    public Velledex.CCS.InformationModel.Fdi.Interfaces.ITopologyElementNode Node { get; set; }

    public Velledex.CCS.Common.Subscription.Interfaces.SubscriptionId SubscriptionId { get; set; }

    public Velledex.CCS.Configuration.Interfaces.IConfigurationPublishing Publishing { get; set; }

    public object Payload { get; set; }

    public Velledex.CCS.Common.Contexts.CallContext Context
    {
        get
        {
            return context;
        }
    }
}
