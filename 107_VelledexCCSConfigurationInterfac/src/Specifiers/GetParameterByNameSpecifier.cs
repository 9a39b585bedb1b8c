using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A GetParameterByName is an operation performed on the configuration data server
    /// that will return a set of reference identifers which identifies the parameters 
    /// that match the input name.
    ///</summary>
    public class GetParameterByNameSpecifier : ISpecifier
    {
        /// <summary>
        /// Gets or sets the parent reference identifier.
        /// </summary>
        /// <value>The parent reference identifier.</value>
        public ReferenceIdentifier ParentReferenceIdentifier { get; private set; }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <value>The name of the parameter.</value>
        public string ParameterName { get; private set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public CallContext Context { get; private set; }

        /// <summary>
        /// Gets or sets the workspace handle.
        /// </summary>
        /// <value>The workspace handle.</value>
        public WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetParameterByNameSpecifier"/> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
        /// <param name="workspaceHandle">The workspace handle.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="context">The context.</param>
        /// <exception cref="System.ArgumentNullException">parentReferenceIdentifier</exception>
        /// <exception cref="System.ArgumentException">parameterName</exception>
        public GetParameterByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, WorkspaceIdentifier.WorkspaceHandle workspaceHandle, string parameterName, CallContext context)
        {
            // The parent check runs before the name check, so when both are bad the caller gets
            // ArgumentNullException, not ArgumentException.
            if (parentReferenceIdentifier == null)
            {
                throw new System.ArgumentNullException("parentReferenceIdentifier");
            }
            // Both null and an empty string are rejected, but a name made only of whitespace
            // passes and is stored unchanged.
            if (string.IsNullOrEmpty(parameterName))
            {
                // This single-argument ArgumentException overload treats the text as the message,
                // not as the parameter name, so ParamName stays null.
                throw new System.ArgumentException("parameterName");
            }

            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.ParameterName = parameterName;
            // The context and the workspace handle are not checked, so either may be null or a
            // default value after construction.
            this.Context = context;
            this.WorkspaceHandle = workspaceHandle;
        }
    }
}
