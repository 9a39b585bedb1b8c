// ReSharper disable once CheckNamespace
namespace Velledex.CCS.Fdi.Core
{
    using System;

    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;

    /// <summary>
    ///     Defines the EddParameterByNameSpecifier class used by te fdi to get the edd data.
    /// </summary>
    public class EddParameterByNameSpecifier
    {
        private ReferenceIdentifier parentReferenceIdentifier;

        private string parameterName;

        /// <summary>
        ///     Initializes a new instance of the <see cref="EddParameterByNameSpecifier" /> class.
        /// </summary>
        /// <param name="parentReferenceIdentifier">
        ///     The parent reference identifier.
        /// </param>
        /// <param name="parameterName">
        ///     The parameter name.
        /// </param>
        /// <param name="context">
        ///     The Action call context to use when specifier is called.
        /// </param>
        /// <exception cref="ArgumentException">
        ///     An Argument Exception thrown.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     An Argument Null Exception thrown.
        /// </exception>
        public EddParameterByNameSpecifier(ReferenceIdentifier parentReferenceIdentifier, string parameterName, CallHandleContext context)
        {
            // The parent is checked first, so when both arguments are bad the caller sees
            // ArgumentNullException rather than ArgumentException.
            if (parentReferenceIdentifier is null)
            {
                throw new ArgumentNullException(nameof(parentReferenceIdentifier));
            }

            // Both null and empty names are rejected, but a whitespace-only name such as " "
            // passes this check.
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new ArgumentException(nameof(parameterName));
            }

            // Assignment happens only after both checks pass, so a failed construction never
            // leaves a half-filled object.
            this.ParentReferenceIdentifier = parentReferenceIdentifier;
            this.ParameterName = parameterName;
            // The context is not checked and may be null.
            this.Context = context;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EddParameterByNameSpecifier" /> class.
        /// </summary>
        /// <param name="parameterByNameSpecifier">
        ///     The object that is being tranmutated from the normal ioc specifiers.
        /// </param>
        /// <param name="callHandle">
        ///     The call handle to use during execution.
        /// </param>
        public EddParameterByNameSpecifier(GetParameterByNameSpecifier parameterByNameSpecifier, uint callHandle)
            : this(
                   parameterByNameSpecifier.ParentReferenceIdentifier, 
                   parameterByNameSpecifier.ParameterName, 
                   new CallHandleContext(callHandle, parameterByNameSpecifier.Context))
        {
        }

        /// <summary>
        ///     Gets the parent reference identifier.
        /// </summary>
        public ReferenceIdentifier ParentReferenceIdentifier
        {
            get
            {
                return this.parentReferenceIdentifier;
            }

            // The parent can only be set inside the class, so after construction it keeps the
            // value the constructor checked as non-null.
            private set
            {
                this.parentReferenceIdentifier = value;
            }
        }

        /// <summary>
        ///     Gets or sets the name of the paramter to get.
        /// </summary>
        public string ParameterName
        {
            get
            {
                return this.parameterName;
            }

            // This setter is public and does not repeat the constructor's check, so a null or
            // empty name can be set after construction.
            set
            {
                this.parameterName = value;
            }
        }

        /// <summary>
        ///     Gets the context that the Specifier will use when it executes.
        /// </summary>
        public CallHandleContext Context { get; }
    }
}
