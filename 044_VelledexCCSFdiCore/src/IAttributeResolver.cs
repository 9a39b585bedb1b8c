using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// This interface defines a component that takes care of resolving some language items before the begin of GetAttributes method.
    /// Typically FF item serves as a container for end items, all of which need to be resolved and added to the attribute specifier.
    /// </summary>
    public interface IAttributeResolver
    {
        /// <summary>
        /// Takes the context separately, unlike IEddService.GetAttributes, so resolving can run
        /// within a caller's call.
        /// </summary>
        IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context);

        /// <summary>
        /// Lets a locator ask each resolver whether it handles an attribute before calling
        /// GetAttributes.
        /// </summary>
        bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName);

        /// <summary>
        /// Some resolvers, like block resolver, can supply Block refId for otherwise orphan attributes like DD_REVISION_MAJOR.
        /// </summary>
        bool CanResolveOrphanAttribute();
    }
}
