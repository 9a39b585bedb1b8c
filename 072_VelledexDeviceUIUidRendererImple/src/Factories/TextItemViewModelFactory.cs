/*
 * Turns a UID node into a text view model, passing the node and the logger supplied at
 * construction.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories
{
    public class TextItemViewModelFactory : IItemViewModelFactory<IUidBase>
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A null logger throws ArgumentNullException here, before any view model can be made; the
        /// node itself is later passed on unchecked.
        /// </summary>
        public TextItemViewModelFactory(ILogger logger)
        {
            if (null == logger)
            {
                throw new ArgumentNullException("logger");
            }
            this._logger = logger;
        }

        public IItemViewModel CreateItemViewModel(IUidBase uidBaseNode)
        {
            return new TextViewModel(uidBaseNode, this._logger);
        }
    }
}
