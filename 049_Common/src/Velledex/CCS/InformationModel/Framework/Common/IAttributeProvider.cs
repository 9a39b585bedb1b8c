/*
 * Contract for a component that lists the attributes it can read and reads them asynchronously as
 * a Begin/End pair.
 */
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Framework.Common
{
    public interface IAttributeProvider
    {
        IEnumerable<string> GetReadableAttributes();

        /// <summary>
        /// The whole read request arrives in one InternalReadSpecifier: node, names, context,
        /// system id and protocol.
        /// </summary>
        IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state);

        IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult);
    }
}
