using System;
using Fdi;
using Fdi.Frame.Ui;
using Fdi.Frame;
using Velledex.CCS.UipHosting.UipRenderer.FdiClientServices;
using Velledex.CCS.UipHosting.UipRenderer.Logging;
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;

namespace Velledex.CCS.UipHosting.UipRenderer.Models
{
    /// <summary>
    /// The UipProgressModel provides all necessary informations
    /// to let the FDI Client provide a progress bar to the User.
    /// </summary>
    public class UipProgressModel : IProgressUi, IDisposable
    {
        #region Fields
        readonly ILogger logger;

        private IProgressUpdateCallback progressCallbackHandler;
        private CancelEventHandler cancelEventHandler;
        private string message;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Public setter: updates are dropped until a callback is assigned, and a new assignment
        /// replaces the old one without disposing it.
        /// </summary>
        public IProgressUpdateCallback ProgressCallback
        {
            get { return this.progressCallbackHandler; }
            set
            {
                this.progressCallbackHandler = value;
            }
        }

        public CancelEventHandler CancelEventHandler
        {
            get { return this.cancelEventHandler; }
            private set
            {
                this.cancelEventHandler = value;
            }
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
            }
        }

        #endregion Properties


        #region Constructor

        /// <summary>
        /// Only logger is required; message and cancelEventHandler may be null and are stored as
        /// given.
        /// </summary>
        public UipProgressModel(string message, CancelEventHandler cancelEventHandler, ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");

            this.CancelEventHandler = cancelEventHandler;
            this.Message = message;
            this.logger = logger;
        }

        #endregion Constructor



        /// <summary>
        /// Demands a (graphical) progress visualization if it isn't already
        /// in place. Sets the progress to the current state. The progress will
        /// usually shown within the "Process View", which means that the client
        /// obviously has to be able to calculate a percentage ration in order to
        /// fulfill this demand! If this is not possible, then the client should
        /// must fullfill an e.g. simple busy indicator. The client has to ensure
        /// that both cases will be handled, so that the driver must not take care
        /// about this.
        /// </summary>
        /// <param name="progressInfo">Describes the current progress and provides an IAsyncResult instance if available</param>
        public void UpdateProgress(Fdi.ProgressInfo progressInfo)
        {
            // A null progressInfo is logged as an error before the FdiException, so the plug-in's
            // mistake is visible in the host log as well.
            if (progressInfo == null)
            {
                UipRendererLogEntry errorLogEntry = new UipRendererLogEntry("UpdateProgress: progressInfo is null!", TraceEventType.Error);
                logger.Log(errorLogEntry);
                throw new FdiException("progressInfo must not be null!");
            }
            // With no callback attached the update is quietly ignored rather than failing the
            // plug-in.
            if (progressCallbackHandler != null)
            {
                // The call is asynchronous by name and is not awaited, so this method can return
                // before the client has shown the update.
                this.progressCallbackHandler.UpdateProgressAsync(progressInfo);
            }
        }

        /// <summary>
        /// Demands a hint that the progress is finished now. The Progress should not be displayed anymore.
        /// The parameter progressInfo holds the last status.
        /// </summary>
        /// <param name="progressInfo"></param>
        public void EndProgress(Fdi.ProgressInfo progressInfo)
        {
            // Same null rule as UpdateProgress: log, then throw FdiException.
            if (progressInfo == null)
            {
                UipRendererLogEntry errorLogEntry = new UipRendererLogEntry("EndProgress: progressInfo is null!", TraceEventType.Error);
                logger.Log(errorLogEntry);
                throw new FdiException("progressInfo must not be null!");
            }
            if (progressCallbackHandler != null)
            {
                // The end notice is forwarded only if a callback is attached; the callback is not
                // disposed here.
                this.progressCallbackHandler.EndProgressAsync(progressInfo);
            }
        }

        /// <summary>
        /// Dispose the progress view if it is still displayed.
        /// </summary>
        public void Dispose()
        {
            // Disposes the attached callback, if any; the reference is kept, so a later call
            // disposes it again.
            this.progressCallbackHandler?.Dispose();
        }
    }
}
