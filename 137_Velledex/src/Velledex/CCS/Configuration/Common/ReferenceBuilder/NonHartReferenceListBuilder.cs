namespace Velledex.CCS.Configuration.Common.ReferenceBuilder
{
    using System;
    using System.Collections.Generic;
    using Velledex.CCS.Configuration.Common.Interfaces;
    using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
    using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Configuration.Interfaces.Items.Reference;
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <summary>
    /// Builder for retrieving reference children of a container.
    /// </summary>
    public class NonHartReferenceListBuilder : ReferenceListBuilder, IReferenceListBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NonHartReferenceListBuilder" /> class.
        /// </summary>
        /// <param name="eddService">Reference to <see cref="IEddService" /> required to compile EDD</param>
        /// <param name="topLevelMenuBuilder">Reference to <see cref="ITopLevelMenuBuilder" /></param>
        /// <param name="itemTypeResolver">Reference to <see cref="EddWrapperItemTypeResolver" /></param>
        /// <param name="workspaceDirector">Reference to <see cref="IWorkspaceDirector" /></param>
        /// <param name="referenceBuilderLocator">Reference to <see cref="IReferenceBuilderLocator" /></param>
        /// <param name="parameterTypeResolver">Reference to <see cref="ParameterTypeResolver" /></param>
        /// <param name="blockHandleResolver">Reference to <see cref="IBlockHandleResolver" /></param>
        /// <param name="deviceIconBuilder">Reference to <see cref="IDeviceIconBuilder" /></param>
        /// <param name="logger">Reference to <see cref="ILogger" /></param>
        public NonHartReferenceListBuilder(IEddService eddService, ITopLevelMenuBuilder topLevelMenuBuilder, IVariableItemTypeResolver itemTypeResolver, IWorkspaceDirector workspaceDirector, IReferenceBuilderLocator referenceBuilderLocator, IParameterTypeResolver parameterTypeResolver, IBlockHandleResolver blockHandleResolver, IDeviceIconBuilder deviceIconBuilder, ILogger logger)
           : base(eddService, topLevelMenuBuilder, itemTypeResolver, workspaceDirector, referenceBuilderLocator, parameterTypeResolver, blockHandleResolver, deviceIconBuilder, logger)
        {
        }

        /// <summary>
        /// Retrieves the children of the container defined in the <see cref="GetChildrenSpecifier">GetChildrenSpecifier</see> 
        /// </summary>
        /// <param name="getChildrenSpecifier">The source of the children to retrieve</param>
        /// <param name="context">Reference to <see cref="CallHandleContext" /></param>
        /// <returns>Result of the operation</returns>
        public GetChildrenResult GetChildren(GetChildrenSpecifier getChildrenSpecifier, CallHandleContext context)
        {
            GetChildrenResult getChildrenResult = null;
            try
            {
                // This check sits inside the try block, but an ArgumentNullException is not caught
                // by the handler below, so a null specifier still throws.
                if (getChildrenSpecifier == null)
                {
                    throw new ArgumentNullException(nameof(getChildrenSpecifier));
                }

                // Refresh actions on variables never have children, so they are answered here with
                // an empty list and never reach the base builder.
                if (ItemTypeResolver.IsVariableRefreshAction(getChildrenSpecifier.DdItemReferenceIdentifier))
                {
                    IEnumerable<Reference> childrenReferences = new List<Reference>();
                    // The result pairs a default ConfigurationStatus with an empty list, so
                    // callers see no children rather than a null collection.
                    getChildrenResult = new GetChildrenResult(new ConfigurationStatus(), childrenReferences);
                }
                else
                {
                    // All other item references go to the shared ReferenceListBuilder logic with
                    // the same specifier and context.
                    getChildrenResult = base.GetChildren(getChildrenSpecifier, context);
                }
            }
            catch (ObjectDisposedException)
            {
                IEnumerable<Reference> childrenReferences = new List<Reference>();
                getChildrenResult = new GetChildrenResult(new ConfigurationStatus(), childrenReferences);
            }

            // Every path that returns assigns the result, so null comes back only if the base call
            // returns null.
            return getChildrenResult;
        }
    }
}
