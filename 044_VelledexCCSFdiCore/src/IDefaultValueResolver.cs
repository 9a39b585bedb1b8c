/*
 * Supplies default values for value items, and the table that pairs lists with their count
 * parameters, each within a call context.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public interface IDefaultValueResolver
    {
        DefaultValue GetDefaultValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context);
        IEnumerable<ListAndCountParameter> GetListCountVariableTable(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context);
    }
}
