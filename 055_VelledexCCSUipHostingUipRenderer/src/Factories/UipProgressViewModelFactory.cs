/*
 * Wraps a progress model in a UipProgressViewModel. The view model receives the dispatcher and
 * logger held by the factory, along with a per-call callback that is notified when progress
 * closes.
 */
using System;
using System.Windows.Threading;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Models;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipProgressViewModelFactory : IUipProgressViewModelFactory
    {
        private readonly Dispatcher _dispatcher;
        private readonly ILogger _logger;

        /// <summary>
        /// The dispatcher and logger are both required. Every view model created here uses this
        /// same dispatcher.
        /// </summary>
        public UipProgressViewModelFactory(Dispatcher dispatcher, ILogger logger)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _dispatcher = dispatcher;
            _logger = logger;
        }

        /// <summary>
        /// The parameter is the concrete UipProgressModel, not the IProgressUi interface returned
        /// by UipProgressModelFactory. A caller holding only that interface must cast it before
        /// calling here.
        /// </summary>
        public IUipProgressViewModel Create(UipProgressModel uipProgressModel, IProgressClosingCallback progressClosingCallback)
        {
            return new UipProgressViewModel(uipProgressModel, progressClosingCallback, _dispatcher, _logger);
        }
    }
}
