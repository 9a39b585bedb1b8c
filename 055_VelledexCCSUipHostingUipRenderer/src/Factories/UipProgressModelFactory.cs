/*
 * Creates a UipProgressModel from a message and the cancel callback that the UIP registers. The
 * logger is validated once and shared by every model the factory builds.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Models;
using Fdi.Frame.Ui;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipProgressModelFactory : IUipProgressModelFactory
    {
        private readonly ILogger _logger;

        public UipProgressModelFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        /// <summary>
        /// Create UipProgressModel
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancelEventHandler">callback registered by UIP as per UIP-API</param>
        /// <returns></returns>
        public IProgressUi Create(string message, CancelEventHandler cancelEventHandler)
        {
            // The message and cancel handler are passed through unchecked. Any null-handling
            // happens inside UipProgressModel.
            return new UipProgressModel(message, cancelEventHandler, _logger);
        }
    }
}
