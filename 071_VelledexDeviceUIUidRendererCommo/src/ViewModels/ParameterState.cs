using System;
using System.Collections.Generic;
using System.Timers;
using Velledex.CCS.Common.Data;
using ValueData = Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// ViewModel that handles the Parameter state and information.
    /// </summary>
    public class ParameterState : BaseViewModel, IParameterState, IDynamicItem, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets current state
        /// </summary>
        public ParameterStateEnum State
        {
            get
            {
                return state;
            }

            protected set
            {
                // ChangedState records the value before the assignment, even when the new value
                // equals it. RevertState returns to this value. After a repeated assignment it
                // holds the current state, so reverting does nothing.
                this.ChangedState = State;
                this.RaiseAndSetIfChanged(nameof(State), ref this.state, value);
                // Sets the message after the state changes. States with no entry in
                // analogMessages, such as Valid and Unknown, keep the previous StateInformation
                // text.
                SetMessage();
            }
        }
       
        /// <summary>
        /// Gets or sets current state
        /// </summary>
        public ParameterStateEnum SecondaryState
        {
            get
            {
                lock (stateLock)
                {
                    return secondaryState;
                }
            }

            protected set
            {
                this.RaiseAndSetIfChanged(nameof(SecondaryState), ref this.secondaryState, value);
            }
        }

        public string StateInformation
        {
            get
            {
                return stateInformation;
            }

            protected set
            {
                this.RaiseAndSetIfChanged(nameof(StateInformation), ref this.stateInformation, value);
            }
        }

        public string SecondaryStateInformation
        {
            get
            {
                lock (stateLock)
                {
                    return secondaryStateInformation;
                }
            }

            protected set
            {
                lock (stateLock)
                {
                    this.RaiseAndSetIfChanged(nameof(SecondaryStateInformation), ref this.secondaryStateInformation, value);
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="ParameterState"/> class.
        /// </summary>
        public ParameterState()
        {
            // Setting State here also records Unknown as ChangedState. Unknown has no message, so
            // StateInformation is then set explicitly.
            this.State = ParameterStateEnum.NotReady;
            this.StateInformation = string.Empty;
            // Each key can be added only once, so adding a state twice throws. Only states listed
            // here change StateInformation when State is set.
            analogMessages.Add(ParameterStateEnum.InvalidInput, ErrorMessages.ParameterInvalidInput);
            analogMessages.Add(ParameterStateEnum.WritePending, ErrorMessages.ParameterEditPending);
            analogMessages.Add(ParameterStateEnum.SuccessfullyEdited, ErrorMessages.ParameterSuccessfullyEdited);
            analogMessages.Add(ParameterStateEnum.SuccessfullyWritten, ErrorMessages.ParameterSuccessfullyWritten);
            analogMessages.Add(ParameterStateEnum.ErrorWriting, ErrorMessages.ParameterErrorWriting);
            analogMessages.Add(ParameterStateEnum.InactiveSubscription, ErrorMessages.ParameterInactiveSubscription);
            analogMessages.Add(ParameterStateEnum.BadValueQuality, ErrorMessages.ParameterBadValueQuality);
            analogMessages.Add(ParameterStateEnum.ModifiedWriteAsOneRelation, ErrorMessages.ParameterEditedWriteAsOne);
            analogMessages.Add(ParameterStateEnum.UncertainValueQuality, ErrorMessages.ParameterUncertainValueQuality);
            analogMessages.Add(ParameterStateEnum.RefreshActionFailed, ErrorMessages.RefreshActionFailedQuality);
        }

        #endregion

        /// <summary>
        /// Sets informative state
        /// </summary>
        /// <param name="data">Information</param>
        public void SetInformation(string data)
        {
            this.StateInformation = data;
        }

        /// <summary>
        /// Set informative secondary state
        /// </summary>
        /// <param name="data">Information</param>
        public void SetSecondaryStateInformation(string data)
        {
            this.SecondaryStateInformation = data;
        }
        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="state">Parameter state</param>
        public void SetState(ParameterStateEnum state)
        {
            lock (stateLock)
            {
                // These three states come straight from user edits and write results. They replace
                // the current state even when it ranks higher, so a new edit or error always
                // shows.
                if (state == ParameterStateEnum.SuccessfullyEdited ||
                    state == ParameterStateEnum.InvalidInput ||
                    state == ParameterStateEnum.ErrorWriting)
                {
                    // A new edit after a completed write cancels the pending recheck, so the timer
                    // cannot later overwrite the edit with a refreshed state.
                    if (State == ParameterStateEnum.SuccessfullyWritten)
                    {
                        Reset();
                    }

                    State = state;
                    return;
                }

                // Apart from the three states above, the state only moves to a higher enum value.
                // Equal or lower values are ignored, which lets the more severe condition stay
                // shown.
                if (State < state)
                {
                    if (State == ParameterStateEnum.SuccessfullyWritten)
                    {
                        Reset();
                    }

                    State = state;
                }
            }
        }

        /// <summary>
        /// Sets the current status of the data value.
        /// </summary>
        /// <param name="state">The status of the data value.</param>
        /// <param name="secondaryQuality">Secondary quality</param>
        /// <param name="valueAttribute">Reference to the value attribute.</param>
        public void SetState(
            ParameterStateEnum state,
            ValueData.QualityEnum secondaryQuality,            
            IAttributeViewModel valueAttribute)
        {
            if (valueAttribute == null)
            {
                throw new ArgumentNullException(nameof(valueAttribute));
            }

            // The state is applied before the timer starts. If the new state was an edit, an
            // earlier write timer is cleared inside SetState, and SetTimer then starts a fresh
            // one.
            SetState(state);                                  
            SetSecondaryQuality(secondaryQuality);

            // Stores the attribute that ReCheckState later refreshes. The timer callback clears it
            // after use.
            lock (valueLock)
            {
                currentAttribute = valueAttribute;
            }

            SetTimer();
        }

        public void SetSecondaryQuality(ValueData.QualityEnum secondaryQuality)
        {
            // Only the constant quality gets its own secondary state. Every other quality maps to
            // Valid.
            if (secondaryQuality == ValueData.QualityEnum.ConstantFtPos)
            {
                SecondaryState = ParameterStateEnum.ConstantParameter;
                return;
            }

            SecondaryState = ParameterStateEnum.Ready;
        }

        /// <summary>
        /// Triggers a timer to recheck the state of the parameter
        /// </summary>
        private void SetTimer()
        {
            lock (doneStateProcessLock)
            {
                // Sets the tick countdown that ReCheckState decrements. With a 1000 ms interval, a
                // value of 7 means seven ticks are skipped and the eighth performs the recheck.
                this.RefreshMaxCycle = 7;
            }

            // Any earlier timer is stopped and detached first, so a new write restarts the
            // countdown rather than running two timers against the same attribute.
            if (RefreshTimer != null)
            {
                Reset();
            }

            lock (timerLock)
            {
                RefreshTimer = new Timer();
                RefreshTimer.Interval = 1000;
                RefreshTimer.Elapsed += this.ReCheckState;
                RefreshTimer.Enabled = true;
                RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Clears the current timer
        /// </summary>
        private void Reset()
        {
            lock (timerLock)
            {
                // Calling this with no timer does nothing, so Dispose and repeated write paths can
                // call it freely.
                if (RefreshTimer == null)
                {
                    return;
                }

                this.RefreshTimer.Stop();
                // The handler is detached before the reference is dropped, so a tick that is
                // already queued does not keep this instance's handler attached to the old timer.
                this.RefreshTimer.Elapsed -= this.ReCheckState;
                this.RefreshTimer.Enabled = false;
                this.RefreshTimer = null;
            }
        }

        /// <summary>
        /// Method that handles the timer event
        /// </summary>
        /// <param name="source">Event source</param>
        /// <param name="eventArgs">Event data</param>
        private void ReCheckState(object source, ElapsedEventArgs eventArgs)
        {
            // Ignores events that were not raised by a timer.
            if (!(source is Timer))
            {
                return;
            }

            lock (doneStateProcessLock)
            {
                if (this.RefreshMaxCycle > 0)
                {
                    this.RefreshMaxCycle--;
                    return;
                }

                // Runs only after the countdown reaches zero. Seven skipped ticks plus this one at
                // a 1000 ms interval put the recheck about eight seconds after the last SetTimer
                // call. The timer is stopped before the refresh, so the recheck runs once per
                // write.
                this.RefreshTimer.Stop();
                // Passing false makes the recheck overwrite State directly instead of going
                // through the ordering in SetState. This lets a stale success or pending state
                // drop back to Valid or to a quality error.
                this.RefreshState(this.currentAttribute, false);
                lock (valueLock)
                {
                    this.currentAttribute = null;
                }
            }
        }

        /// <summary>
        /// Updates information state according to the current state
        /// </summary>
        private void SetMessage()
        {
            if (analogMessages.ContainsKey(this.state))
            {
                this.StateInformation = analogMessages[this.state];
            }
        }

        /// <summary>
        /// Refreshes the state to <see cref="ParameterStateEnum.Ready"/>
        /// </summary>
        public void RefreshState()
        {
            lock (stateLock)
            {
                this.State = ParameterStateEnum.Ready;
            }
        }

        /// <summary>
        /// Resets flag caches
        /// </summary>
        public void ResetFlags()
        {
        }

        /// <summary>
        /// Updates the state of the parameter updating the state and state information.
        /// </summary>
        /// <param name="valueAttribute">Parameter value object</param>
        /// <param name="isParameterModified">Flag value that indicates if the parameter is modified</param>
        public void RefreshState(
            IAttributeViewModel valueAttribute,
            bool isParameterModified)
        {
            if (valueAttribute == null)
            {
                throw new ArgumentNullException(nameof(valueAttribute));
            }
            
            lock (stateLock)
            {
                ParameterStateEnum calculatedState;
                var currentValue = valueAttribute as IValueAttributeViewModel;
                if (valueAttribute.IsSubscriptionActive && !valueAttribute.IsError)
                {
                    calculatedState = ParameterStateEnum.Ready;
                }
                else if (!valueAttribute.IsSubscriptionActive)
                {
                    calculatedState = ParameterStateEnum.InactiveSubscription;
                }
                else if (currentValue?.DataQuality == null)
                {
                    calculatedState = ParameterStateEnum.BadValueQuality;
                }
                else
                {
                    var valueStatus = currentValue.DataQuality.GetQuality();
                    // The default quality and any value of 7 or above count as bad. Any other
                    // nonzero value counts as uncertain.
                    bool isBad = valueStatus == default(ValueData.QualityEnum) || (uint)valueStatus >= 7u;
                    calculatedState = isBad
                        ? ParameterStateEnum.BadValueQuality
                        : ParameterStateEnum.UncertainValueQuality;
                }

                // A modified parameter goes through the ordered SetState, so a quality result
                // cannot hide a pending edit of higher rank. Otherwise the computed state is
                // assigned directly.
                if (isParameterModified)
                {
                    SetState(calculatedState);
                }
                else
                {
                    this.State = calculatedState;
                }

                // The secondary state is left unchanged when there is no quality data, rather than
                // being reset to Valid.
                if (currentValue?.DataQuality != null)
                {
                    var secondaryStatus = currentValue.DataQuality.GetSecondaryQuality();
                    this.SetSecondaryQuality(secondaryStatus);
                }
            }
        }

        /// <summary>
        /// Sets the state back to before the error or informative state was set.
        /// </summary>
        public void RevertState()
        {
            lock (stateLock)
            {
                // Restores the state from before the last assignment. The restored state's message
                // is shown only if it has an entry in analogMessages.
                this.State = this.ChangedState;
            }
        }

        /// <summary>
        /// Releases the resources used by this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the resources used by this object
        /// </summary>
        /// <param name="isDisposing">Flag that indicates if the object is disposed</param>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Clears the shown texts before the timer is released, so no message stays visible
                // after disposal.
                StateInformation = string.Empty;
                SecondaryStateInformation = string.Empty;
                this.Reset();
            }
        }

        #region PrivateVariables
        
        /// <summary>
        /// State lock object used to prevent simultaneously modifications
        /// of State variable and to prevent the notification from wrong state to 
        /// the notification delegate.
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Lock object used to prevent simultaneous modification
        /// of the current attribute reference.
        /// </summary>
        private readonly object valueLock = new object();

        /// <summary>
        /// Timer lock object used to prevent simultaneous creation
        /// and release of the refresh timer.
        /// </summary>
        private readonly object timerLock = new object();

        /// <summary>
        /// Lock object used to prevent simultaneous modifications of the
        /// refresh cycle counter in the timer event.
        /// </summary>
        private readonly object doneStateProcessLock = new object();

        /// <summary>
        /// Dictionary that holds the information related to the current state        
        /// </summary>
        private readonly Dictionary<ParameterStateEnum, string> analogMessages =
            new Dictionary<ParameterStateEnum, string>();

        /// <summary>
        /// State holder variable
        /// </summary>
        private ParameterStateEnum state;

        /// <summary>
        /// State holder variable.
        /// </summary>
        private ParameterStateEnum secondaryState;

        /// <summary>
        /// State information holder variable
        /// </summary>
        private string stateInformation;

        /// <summary>
        /// Secondary state information holder variable
        /// </summary>
        private string secondaryStateInformation;

        /// <summary>
        /// <see cref="Timer"/> object that represents a timeout in case an operation doesn't change the value.
        /// </summary>
        private Timer RefreshTimer;

        /// <summary>
        /// Value holder in case of operation fails and need to be reverted.
        /// </summary>
        private ParameterStateEnum ChangedState;

        /// <summary>
        /// Reference holder for updating the state of the widget.
        /// </summary>
        private IAttributeViewModel currentAttribute;

        /// <summary>
        /// Remaining timer cycles before the state is refreshed
        /// </summary>
        private uint RefreshMaxCycle;

        #endregion
    }
}
