/*
 * Declares a contract for reading one Boolean for a symbol under a system and reference, and for
 * writing a String-keyed batch of parameter containers in one call.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces
{
    public interface IBulkEditDataSourceAccess
    {
        Boolean GetValue( SystemId  systemId,
                          Reference reference,
                          String    symbolName );

        /// <summary>
        /// Returns a String-keyed Dictionary of Boolean; how its keys relate to the input keys is
        /// left to the implementation.
        /// </summary>
        Dictionary<String,Boolean> SetValues( SystemId                               systemId,
                                              Dictionary<String,TransferParameterContainer> parameters );
    }
}
