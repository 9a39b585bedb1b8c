/*
 * Carries one progress report for IProgressInfo. The constructor stores the progress UI,
 * percentage, message and async state, and the private setters keep them unchanged afterwards.
 */
using Fdi.Frame.Ui;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Models
{
    public class UipProgressInfo : IProgressInfo
    {
        #region Fields
        private IProgressUi progressUi;

        private int percentageComplete;
        private string message;
        private object asyncState;
        #endregion Fields



        /// <summary>
        /// No argument is checked, so a null progressUi or message and any percentage, such as -5
        /// or 150, are kept exactly as given.
        /// </summary>
        public UipProgressInfo(Fdi.Frame.Ui.IProgressUi progressUi, int percentage, string message, object asyncState)
        {
            this.ProgressUi = progressUi;
            this.PercentageComplete = percentage;
            this.Message = message;
            this.AsyncState = asyncState;
        }

        #region Properties

        /// <summary>
        /// Caller-supplied object that is returned unchanged; this class never reads it.
        /// </summary>
        public object AsyncState
        {
            get
            {
                return this.asyncState;
            }

            private set
            {
                this.asyncState = value;
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }

            private set
            {
                this.message = value;
            }
        }

        public int PercentageComplete
        {
            get
            {
                return this.percentageComplete;
            }

            private set
            {
                this.percentageComplete = value;
            }
        }

        public IProgressUi ProgressUi
        {
            get
            {
                return this.progressUi;
            }

            private set
            {
                this.progressUi = value;
            }
        }
        #endregion Properties
    }
}
