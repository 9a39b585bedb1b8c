using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed Set Attribute Request to the CoreClient.
    /// </summary>
    public class SetAttributeSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        public AttributeSpecifier Attribute { get; private set; }

        /// <summary>
        /// Gets the DD Item reference identifier.
        /// </summary>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets the workspace handle.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets the call context. This can be used for tracing requests happening within the CoreClient.
        /// </summary>
        public CallContext Context { get; private set; }

        /// <summary>
        /// True when the write is part of a configuration transfer; the configuration manager then hands it to a
        /// transfer-config operator instead of the plain set-attribute path. False unless the caller sets it.
        /// </summary>
        public bool IsTransferConfig { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetAttributeSpecifier" /> class.
        /// </summary>        
        /// <param name="ddItemReferenceIdentifier">The DD Item.</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="attributeSpecifier">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <param name="context">The call context.</param>
        public SetAttributeSpecifier(DdItemReferenceIdentifier ddItemReferenceIdentifier, WorkspaceHandle workspaceHandle, AttributeSpecifier attributeSpecifier, object value, CallContext context)
        {
            // The value is typed as object, so nothing here checks that it suits the attribute; a
            // value type passed in is boxed, and null is kept as given.
            DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            WorkspaceHandle = workspaceHandle;
            // The constructor takes the attribute third but stores it under the shorter property
            // name Attribute; callers that use named arguments must use the parameter name
            // attributeSpecifier.
            Attribute = attributeSpecifier;
            Value = value;
            Context = context;
        }
    }
}
