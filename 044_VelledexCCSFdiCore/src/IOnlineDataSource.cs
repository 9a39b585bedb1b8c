/*
 * Declares a data source that works against a live device. On top of the data-source,
 * notification, disposal and scan contracts it inherits, it runs send and command builtins and
 * reads config change counters.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;

namespace Velledex.CCS.Fdi.Core
{
    public interface IOnlineDataSource : IDataSource, IDataNotification, IDisposable, IScannable
    {
        /// <summary>
        /// Returns the builtin's outcome and hands back the communication result separately through
        /// the out parameter.
        /// </summary>
        ConfigurationBuiltinArgumentReturnValues SendBuiltin(CallHandleContext context, SendRequestPayload sendRequest, out SendCommRequestSourceValueResult sendCommRequestResult);

        ConfigurationBuiltinArgumentReturnValues SendCommandBuiltin(CallHandleContext context, uint commandItemId, out int responseCode);

        bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId);

        bool ReadConfigChangeCounter(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId, out uint value);

        bool GetConfigChangeCounterRefIds(CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds,
            out List<IdedValueItemReferenceIdentifier> cccRefIds);
    }
}
