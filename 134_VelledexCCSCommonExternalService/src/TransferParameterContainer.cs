/*
 * Bundles the values describing one parameter for a batch write: a reference, a transfer flag, its
 * type and size, a default value and a symbol name. Instances are what
 * IBulkEditDataSourceAccess.SetValues receives, keyed by String.
 */
using System;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces
{
    public class TransferParameterContainer
    {
        /// <summary>
        /// Every field is readonly and set only in the constructor, so an instance cannot change
        /// after creation.
        /// </summary>
        private readonly Reference m_Reference;
        private readonly Boolean m_ShouldTransfer;
        private readonly ParameterTypeAndSize m_ParameterTypeAndSize;
        private readonly DefaultValue m_DefaultValue;
        private readonly String m_SymbolName;

        public Reference                 Reference          { get { return m_Reference;          } }
        /// <summary>
        /// The flag is only carried here; nothing in this class acts on it.
        /// </summary>
        public Boolean                   ShouldTransfer     { get { return m_ShouldTransfer;     } }
        public ParameterTypeAndSize      ParameterTypeAndSize  { get { return m_ParameterTypeAndSize;  } }
        public DefaultValue              DefaultValue       { get { return m_DefaultValue;       } }
        public String                    SymbolName         { get { return m_SymbolName;         } }

        /// <summary>
        /// Stores each argument as given with no checks, so null arguments are kept and returned
        /// unchanged by the properties.
        /// </summary>
        public TransferParameterContainer( Reference          reference,
                                           Boolean            shouldTransfer,
                                           ParameterTypeAndSize typeAndSize,
                                           DefaultValue       defaultValue,
                                           String             symbolName )
        {
            m_Reference         = reference;
            m_ShouldTransfer    = shouldTransfer;
            m_ParameterTypeAndSize = typeAndSize;
            m_DefaultValue      = defaultValue;
            m_SymbolName        = symbolName;
        }
    }
}
