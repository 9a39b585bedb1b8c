/*
 * Turns raw results into client types: a BaseRecord into UID base or content, any object or a
 * Func's return value into converted objects, and objects into typed single results or result
 * lists.
 */
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using System;
using Velledex.CCS.Client.Interfaces;
namespace Velledex.CCS.Client.Interfaces
{
    public interface IUidResultConverter
    {
        IUidBase ConvertToUidBase(Velledex.CCS.Client.Implementation.BaseRecord record, IModelContext modelContext, SystemId systemId);

        IUidContent ConvertToUidContent(Velledex.CCS.Client.Implementation.BaseRecord record, IModelContext modelContext, SystemId systemId);

        object ConvertObject(object result, IModelContext modelContext, SystemId systemId);

        SingleResult<T> ConvertToSingleResult<T>(object result);

        object ConvertFromFunc(Func<object> action, IModelContext modelContext, SystemId systemId);

        /// <summary>
        /// T must be a reference type here, unlike in ConvertToSingleResult.
        /// </summary>
        ResultList<T> ConvertToResultList<T>(object result) where T : class;
    }
}
