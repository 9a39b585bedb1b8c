/*
 * Extends the direct-access request with a transfer payload string that must be present.
 */
using System;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public class TransferSpecifier : DirectAccessSpecifier
    {
        public string TransferData { get; private set; }

        /// <summary>
        /// The base constructor runs its own checks before transferData is tested, so an invalid
        /// base argument is reported first.
        /// </summary>
        public TransferSpecifier(NodeId nodeId, string relativePath, CallContext callContext, string transferData, SystemId systemId) 
        : base(nodeId, relativePath, callContext, systemId)
        {
            if (string.IsNullOrEmpty(transferData))
            {
                throw new ArgumentException(string.Format("TransferData is null or empty"));
            }
            TransferData = transferData;
        }
    }
}
