using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetParameterAncestor is an operation performed on the configuraiton data 
    /// server which returns the reference identifier for a configuration 
    /// object that is parent of a named parameter.
    /// </summary>
    public class GetParameterAncestorSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the workspace handle.
        /// </summary>
        /// <value>The workspace handle.</value>
        public WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Gets or sets the parent reference identifier.
        /// </summary>
        /// <value>The parent reference identifier.</value>
        public ConfigurationReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the dd item reference identifier.
        /// </summary>
        /// <value>The dd item reference identifier.</value>
        public DdItemReferenceIdentifier DdItemReferenceIdentifier { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetParameterAncestorSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="ddItemReferenceIdentifier">The dd item reference identifier.</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        public GetParameterAncestorSpecifier(
            ConfigurationReferenceIdentifier parentReferenceIdentifier,
            DdItemReferenceIdentifier ddItemReferenceIdentifier,
            WorkspaceIdentifier.WorkspaceHandle workspaceHandle,
            CallContext context)
        {
            // The parent is the only argument checked. A null dd item identifier, workspace handle
            // or context is stored as given, so anything that reads those properties must handle
            // null.
            if (parentReferenceIdentifier == null)
            {
                // The parameter name is passed as a string literal, so renaming the constructor
                // argument will not update the exception's ParamName.
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }

            // All properties have private setters, so the values assigned here never change after
            // construction.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            // The dd item identifier names the parameter whose ancestor is sought. It is not
            // validated, so a null value reaches the server unchanged.
            this.DdItemReferenceIdentifier = ddItemReferenceIdentifier;
            this.WorkspaceHandle = workspaceHandle;
            this.Context = context;
        }
    }
}
