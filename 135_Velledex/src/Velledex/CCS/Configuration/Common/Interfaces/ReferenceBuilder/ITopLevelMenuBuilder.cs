using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Provides an interface to build TopLevelMenus for different protocols.
    /// </summary>
    public interface ITopLevelMenuBuilder
    {
        /// <summary>
        /// Gets the type of this ITopLevelMenuBuilder.
        /// </summary>
        Type BuilderType { get; }

        /// <summary>
        /// Gets the top level menus built by the protocol based implementations.
        /// </summary>
        /// <param name="getTopLevelMenuSpecifier">The GetTopLevelMenuSpecifier containing the
        /// ConfigurationViewSpecification object.</param>
        /// <param name="context">The CallHandleContext object containing user data.</param>
        /// <returns>GetTopLevelMenusResult.</returns>
        GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context);
    }

    /// <summary>
    /// Represents a locator, which is able to get an ITopLevelMenuBuilder for a given IProtocol.
    /// </summary>
    public interface ITopLevelMenuBuilderLocator
    {
        /// <summary>
        /// Gets the supported ITopLevelMenuBuilder for a given IProtocol.
        /// </summary>
        /// <param name="protocol">The IProtocol to get a ITopLevelMenuBuilder for.</param>
        /// <returns>A ITopLevelMenuBuilder which supports the given IProtocol.</returns>
        ITopLevelMenuBuilder GetTopLevelMenuBuilder(IProtocol protocol);
    }
}
