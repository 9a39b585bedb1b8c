/*
 * Follows up on writes, stores local values, edits lists and raises change notifications for the
 * online data source. After a write batch, CollectConfigChangeResults takes the entries that
 * reached the device, asks the Translator which references are pending, and reads a config change
 * counter for each one that is flagged. It appends a result for each counter read and raises value
 * changes for those counters. StoreLocalValue saves usable values of local variables into
 * LocalStorage. The list methods pass their work to LocalStorage and forward the values it
 * returns. Two events share delegate fields that are updated without locks, and the raising
 * methods read a copy of the field before invoking it.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

    public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
    {
        /// <summary>
        /// The results list is extended in place: one WriteValueInfoResult is appended per pending
        /// reference whose counter is read, so callers see those entries next to the original
        /// writes.
        /// </summary>
        private void CollectConfigChangeResults(
          SystemId systemId,
          CallHandleContext context,
          Dictionary<IdedValueItemReferenceIdentifier, bool> configChangeFlags,
          ref List<WriteValueInfoResult> results)
        {
            List<SourceValue> sourceValueList = new List<SourceValue>();
            List<IdedValueItemReferenceIdentifier> valueItemReferenceIdentifierList = new List<IdedValueItemReferenceIdentifier>();
            List<IdedValueItemReferenceIdentifier> writtenList = new List<IdedValueItemReferenceIdentifier>();
            foreach (WriteValueInfoResult writeResult in results)
            {
                // The type test runs before the cast, so a StatusData of another type yields false
                // instead of an InvalidCastException; a ConfigurationWriteFailure still counts as
                // written.
                bool isConfigurationWriteFailure = writeResult.Status.StatusData is ConfigurationStatusCode && (ConfigurationStatusCode)writeResult.Status.StatusData == ConfigurationStatusCode.ConfigurationWriteFailure;
                // Local writes never reach the device, so they cannot leave a config change
                // pending and are left out.
                if ((writeResult.Status.IsSuccessful || isConfigurationWriteFailure) && !writeResult.WriteValueInfo.IsLocal)
                    writtenList.Add(writeResult.WriteValueInfo.ValueIdentifier);
            }
            // Any() short-circuits, so the Translator is not queried when nothing was written.
            if (writtenList.Any<IdedValueItemReferenceIdentifier>() && this.Translator.TryGetPendingReferences(context, writtenList, out List<IdedValueItemReferenceIdentifier> pendingReferences))
            {
                foreach (IdedValueItemReferenceIdentifier pendingReference in pendingReferences)
                {
                    // All three must hold: the reference is a key in configChangeFlags, its flag
                    // is true, and the counter read succeeds; a missing key is skipped silently.
                    if (configChangeFlags.TryGetValue(pendingReference, out bool flag) && flag && ReadConfigChangeCounter(context, pendingReference, out uint counter))
                    {
                        sourceValueList.Add(new SourceValue(counter, new DataQuality(QualityEnum.Good), DateTime.UtcNow));
                        valueItemReferenceIdentifierList.Add(pendingReference);
                        // Example: with three device writes and one flagged pending reference
                        // whose counter reads 7, results grows from 3 to 4 entries and a single
                        // value of 7 is raised below.
                        results.Add(new WriteValueInfoResult(new WriteValueInfo(pendingReference, counter, false), new ConfigurationStatus()));
                    }
                }
            }
            // When no counter was collected, no change event is raised.
            if (valueItemReferenceIdentifierList.Count <= 0)
                return;
            this.RaiseValueChanges(systemId, valueItemReferenceIdentifierList, sourceValueList, context);
        }

        private void StoreLocalValue(
          CallHandleContext context,
          DataQuality quality,
          IdedValueItemReferenceIdentifier valueRid,
          SourceValue sourceValue)
        {
            // Values with unusable quality, and references that are not local variables, are
            // ignored without logging.
            if (!quality.IsUsable || !this.IsLocalVariable(valueRid, context))
                return;
            // A non-null result from CreateWithValue means the value was stored; only a null
            // result reaches the error log below.
            if (this.LocalStorage.CreateWithValue(this.WorkspaceDirector.View.SystemId, valueRid, this, this.EddService, context, sourceValue) != null)
                return;
            LogEntry logEntry = new LogEntry("The referenced variable could not be found or created for Class Local Storage.", new List<string>() { "OnlineDataSource", "Configuration" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", valueRid);
            this.Logger.Log(logEntry);
        }

        /// <summary>
        /// Sends the built-in request from the Translator's payload. If there is no payload,
        /// nothing is sent. A non-Success return is logged as a warning, and any exception is
        /// caught and logged, so a failure here never reaches the caller.
        /// </summary>
        private void ClearConfigChangeFlag(CallHandleContext context)
        {
            try
            {
                if (!this.Translator.TryGetPayload(out SendRequestPayload payload))
                    return;
                if (SendBuiltin(context, payload, out SendCommRequestSourceValueResult _) == ConfigurationBuiltinArgumentReturnValues.Success)
                    return;
                LogEntry warningEntry = new LogEntry("Unable to clear config change flag.", TraceEventType.Warning);
                if (this.Logger.ShouldLog(warningEntry))
                    this.Logger.Log(warningEntry);
            }
            catch (Exception ex)
            {
                LogEntry logEntry = new LogEntry("Exception thrown while clearing the config change flag.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                if (this.Logger.ShouldLog(logEntry))
                    this.Logger.Log(logEntry);
            }
        }

        public uint GetListCount(
          IdedNonValueItemReferenceIdentifier listRid,
          SystemId systemId,
          CallHandleContext context)
        {
            return this.LocalStorage.GetListCount(listRid, systemId, context, this);
        }

        public void ListInsert(
          IdedNonValueItemReferenceIdentifier listRid,
          uint index,
          SystemId systemId,
          IDataSource dataSource,
          CallHandleContext context,
          IList<WriteValueInfo> valuePairs)
        {
            // The values returned by LocalStorage after the insert are passed to
            // ForwardIdedValues; the dataSource argument is not used, since this instance is
            // passed in its place.
            List<IdentifiedValue> listIdentifiedValues = this.LocalStorage.ListInsert(listRid, index, systemId, this, context, valuePairs);
            this.ForwardIdedValues(listIdentifiedValues, systemId, context);
        }

        public void ListDeleteElementAt(
          IdedNonValueItemReferenceIdentifier listRid,
          uint index,
          SystemId systemId,
          IDataSource dataSource,
          CallHandleContext context)
        {
            // As with ListInsert, the values that LocalStorage returns after the delete are
            // forwarded.
            List<IdentifiedValue> listIdentifiedValues = this.LocalStorage.ListDeleteElementAt(listRid, index, systemId, this, context);
            this.ForwardIdedValues(listIdentifiedValues, systemId, context);
        }

        /// <summary>
        /// Lock-free subscription: the accessor combines the handler with the last value it read
        /// and swaps it in with CompareExchange. If another thread changed the field in between,
        /// the returned value differs from previous and the loop retries with that newer delegate,
        /// so no concurrent subscription is lost.
        /// </summary>
        public event Action<ValueChangedEventArgs> NotifyValueChanged
        {
            add
            {
                Action<ValueChangedEventArgs> current = this.valueChangedHandler;
                Action<ValueChangedEventArgs> previous;
                do
                {
                    previous = current;
                    Action<ValueChangedEventArgs> combined = (Action<ValueChangedEventArgs>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.valueChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                Action<ValueChangedEventArgs> current = this.valueChangedHandler;
                Action<ValueChangedEventArgs> previous;
                do
                {
                    previous = current;
                    Action<ValueChangedEventArgs> reduced = (Action<ValueChangedEventArgs>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.valueChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Same compare-exchange pattern as NotifyValueChanged, but this event is backed by
        /// valueChangedCallback, a separate field from valueChangedHandler.
        /// </summary>
        public event Action<ValueChangedEventArgs> NotifyValueWritten
        {
            add
            {
                Action<ValueChangedEventArgs> current = this.valueChangedCallback;
                Action<ValueChangedEventArgs> previous;
                do
                {
                    previous = current;
                    Action<ValueChangedEventArgs> combined = (Action<ValueChangedEventArgs>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref this.valueChangedCallback, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                Action<ValueChangedEventArgs> current = this.valueChangedCallback;
                Action<ValueChangedEventArgs> previous;
                do
                {
                    previous = current;
                    Action<ValueChangedEventArgs> reduced = (Action<ValueChangedEventArgs>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.valueChangedCallback, reduced, previous);
                }
                while (current != previous);
            }
        }

        public virtual void OnNotifyValueChanged(ValueChangedEventArgs args)
        {
            // Copying the field first means a concurrent unsubscribe that sets it to null after
            // the check cannot cause a NullReferenceException.
            Action<ValueChangedEventArgs> notifyValueChanged = this.valueChangedHandler;
            if (notifyValueChanged == null)
                return;
            notifyValueChanged(args);
        }

        public virtual void OnNotifyValueWritten(ValueChangedEventArgs args)
        {
            // Same snapshot as in OnNotifyValueChanged, taken from the written-value callback
            // field.
            Action<ValueChangedEventArgs> notifyValueWritten = this.valueChangedCallback;
            if (notifyValueWritten == null)
                return;
            notifyValueWritten(args);
        }

        private void NotifyChangedValues(
          SystemId systemId,
          IEnumerable<IdentifiedValue> identifiedValues,
          CallHandleContext context)
        {
            // Returns before building any event args when nobody has subscribed to
            // NotifyValueChanged.
            if (this.valueChangedHandler == null)
                return;
            foreach (IdentifiedValue identifiedValue in identifiedValues)
            {
                // One event is raised per value rather than a single batch. Each event carries
                // Good quality, the current UTC time, no workspace handle and the name
                // "ParameterValue".
                ValueChangedEventArgs args = new ValueChangedEventArgs(systemId, false);
                SourceValue sourceValue = new SourceValue(identifiedValue.Value, new DataQuality(QualityEnum.Good), DateTime.UtcNow);
                args.ValueList.Add(new ValueChange(identifiedValue.ReferenceIdentifier, (WorkspaceHandle)null, "ParameterValue", sourceValue, context));
                this.valueChangedHandler(args);
            }
        }
    }
