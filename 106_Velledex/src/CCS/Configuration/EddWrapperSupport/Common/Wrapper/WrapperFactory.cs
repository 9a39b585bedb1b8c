/*
 * Creates the objects the EDD wrapper interop needs: the wrapper itself, plus the logger,
 * parameter-value and builtin callbacks it calls back into. Each method builds a new instance on
 * every call and the factory keeps no state, so callers own the lifetime of whatever they receive.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper
{
    using System;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
    using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
    using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
    using Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport;
    using Velledex.CCS.Fdi.Core;

    public class WrapperFactory : IWrapperFactory
    {
        /// <summary>
        /// Creates a <see cref="global::EddWrapper.IEddWrapper"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="global::EddWrapper.IEddWrapper"/>.
        /// </returns>
        public global::EddWrapper.IEddWrapper CreateEddWrapper()
        {
            // Constructs the interop wrapper class directly, and nothing here configures it.
            return new global::EddWrapper.EddWrapperClass();
        }

        /// <summary>
        /// Creates a <see cref="global::EddWrapper.IWrapperLogger"/>.
        /// </summary>
        /// <param name="logger">
        /// An existing <see cref="ILogger"/> instance which will be used by the 
        /// <see cref="global::EddWrapper.IWrapperLogger"/> instance to log EDD information.
        /// </param>
        /// <returns>
        /// A <see cref="global::EddWrapper.IWrapperLogger"/>.
        /// </returns>
        public global::EddWrapper.IWrapperLogger CreateEddLogger(ILogger logger)
        {
            // Checked here because EddWrapperLogger does not check its logger, so a null would
            // otherwise surface only at the wrapper's first ShouldLog or Log call.
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }
            return new EddWrapperLogger(logger);
        }

        public global::EddWrapper.IParamValueCallback CreateParamValueCallback(IWorkspaceDirector workspaceDirector, ILogger logger, IEddWrapperItemTypeResolver eddWrapperItemTypeResolver, IDefaultValueRule defaultValueRule, IEddService eddService)
        {
            // Only the workspace director is checked here; the logger, item type resolver, default
            // value rule and EDD service pass unchecked to the callback.
            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }
            return new ParamValueCallback.ParamValueCallback(workspaceDirector, logger, eddWrapperItemTypeResolver, defaultValueRule, eddService);
        }

        public global::EddWrapper.IBuiltinSupportCallback CreateBuiltInSupportCallback(ref IBuiltinFactory builtinFactory, IDataSource dataSource, ILogger logger, IEddService eddService, ICallContextManager callContextManager)
        {
            // There are no checks here; the BuiltinSupportCallback constructor rejects a null
            // factory, data source or logger with ArgumentNullException. The factory is passed on
            // by ref.
            return new BuiltinSupportCallback(ref builtinFactory, dataSource, logger, eddService, callContextManager);
        }
    }
}
