/*
 * Registers a parameterless provider delegate per Type and creates reference providers for a
 * sequence of types.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    public interface IReferenceProviderFactory
    {
        void RegisterProvider(Type type, Func<IReferenceProvider> provider);
        IEnumerable<IReferenceProvider> CreateReferenceProviders(IEnumerable<Type> providerType);
    }
}
