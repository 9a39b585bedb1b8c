/*
 * Creates the wrapper instance together with the logger and callback objects it is wired up with,
 * each callback receiving the workspace-side services it needs.
 */
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Fdi.Core;
using EddWrapper;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    public interface IWrapperFactory
    {
        IEddWrapper CreateEddWrapper();

        IWrapperLogger CreateEddLogger(ILogger logger);

        IParamValueCallback CreateParamValueCallback(IWorkspaceDirector workspaceDirector, ILogger logger, IEddWrapperItemTypeResolver eddWrapperItemTypeResolver, IDefaultValueRule defaultValueRule, IEddService eddService);

        /// <summary>
        /// The builtin factory is passed by ref, so an implementation may replace the caller's
        /// instance.
        /// </summary>
        IBuiltinSupportCallback CreateBuiltInSupportCallback(ref IBuiltinFactory builtinFactory, IDataSource dataSource, ILogger logger, IEddService eddService, ICallContextManager callContextManager);
    }
}
