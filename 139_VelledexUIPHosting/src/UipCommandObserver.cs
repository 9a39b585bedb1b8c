/*
 * Adapts two delegates to IUipCommandObserver: write notifications go to one action and transfer
 * notifications to the other, each receiving the data object as passed.
 */
using System;

namespace Velledex.UIPHosting
{
    public class UipCommandObserver : IUipCommandObserver
    {
        private readonly Action<WriteData> _writeCommandAction;
        private readonly Action<TransferData> _transferCommandAction;

        public UipCommandObserver(Action<WriteData> writeCommandAction, Action<TransferData> transferCommandAction)
        {
            _writeCommandAction = writeCommandAction;
            _transferCommandAction = transferCommandAction;
        }

        /// <summary>
        /// When the transfer action given to the constructor is null, this notification does
        /// nothing.
        /// </summary>
        public void NotifyTransferCommand(TransferData transferData)
        {
            if (_transferCommandAction != null)
            {
                _transferCommandAction?.Invoke(transferData);
            }
        }

        /// <summary>
        /// When the write action given to the constructor is null, this notification does nothing.
        /// </summary>
        public void NotifyWriteCommand(WriteData writeData)
        {
            if (_writeCommandAction != null)
            {
                _writeCommandAction?.Invoke(writeData);
            }
        }
    }
}
