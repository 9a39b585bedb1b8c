using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Parameter Pending Write notification service implementation.
    /// </summary>
    public class ParameterPendingWriteNotificationService : IParameterPendingWriteNotificationService
    {
        #region Private Properties

        /// <summary>
        /// The event aggregator.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// This is the view model of the parameter that is having a write operation pending.
        /// </summary>
        private readonly IParameterViewModel parameterViewModel;

        /// <summary>
        /// Flag that indicates that this parameter has a write operation pending.
        /// </summary>
        private bool hasPendingWrite;

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameterViewModel">The parameter view model.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        public ParameterPendingWriteNotificationService(IParameterViewModel parameterViewModel, IEventAggregator eventAggregator)
        {
            // Both dependencies are required up front; SetPendingWriteFlag uses them without
            // further null checks.
            if (parameterViewModel == null)
            {
                throw new ArgumentNullException(nameof(parameterViewModel));
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            this.parameterViewModel = parameterViewModel;
            this.eventAggregator = eventAggregator;
        }

        #endregion Public Methods

        #region IParameterPendingWriteNotificationService Properties

        /// <summary>
        /// Inorder to speedup evaluation of whether a parameter has a pending write or not.
        /// </summary>
        public bool HasPendingWrite => hasPendingWrite;

        /// <summary>
        /// This is the view model of the parameter that is having a write operation pending.
        /// </summary>
        public IParameterViewModel Parameter => parameterViewModel;

        /// <summary>
        /// Set Pending Write flag
        /// </summary>
        /// <param name="hasPendingWrite">Specified to set or reset pending flag</param>
        public void SetPendingWriteFlag(bool hasPendingWrite)
        {
            // The event is published only on a real change of state, so setting the same value
            // twice in a row raises nothing and subscribers see strictly alternating true/false
            // notifications for this parameter.
            if (this.hasPendingWrite != hasPendingWrite)
            {
                this.hasPendingWrite = hasPendingWrite;
                // The payload carries the stored field after assignment, so it always matches what
                // HasPendingWrite now returns.
                this.eventAggregator.GetEvent<ParameteWithPendingWriteNotificationEvent>().Publish(new ParameteWithPendingWriteData(parameterViewModel, this.hasPendingWrite));
            }
        }

        #endregion IParameterPendingWriteNotificationService Properties
    }
}
