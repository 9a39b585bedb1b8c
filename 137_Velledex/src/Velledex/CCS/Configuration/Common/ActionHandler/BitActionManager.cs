/*
 * Runs device bit actions when a bit-enumerated value in the device workspace changes. The
 * constructor hooks OnValueChanged to that workspace's NotifyValueChanged event, and the finalizer
 * unhooks it. For each changed value that passes the filters, OnValueChanged opens a call context
 * and lists the value's action children that define bit actions. For each one it works out whether
 * all of that child's mask bits are set, then passes the result to UpdateBitStatus.
 * UpdateBitStatus keeps _bitStatusList under a lock, so an action is invoked when its bit becomes
 * set and again only after the bit has cleared and its entry was removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class BitActionManager
    {
        private readonly IWorkspaceDirector _workspaceDirector;

        private readonly IActionHandler _actionHandler;

        private readonly IEddService _eddService;

        private readonly ILogger _eventLogger;

        /// <summary>
        /// Passed unchanged into every InvokeActionSpecifier built in UpdateBitStatus, together
        /// with its state object below.
        /// </summary>
        private readonly IActionConfigureCallback _unsolicitedUICallback;

        private readonly object _unsolicitedUICallbackState;

        /// <summary>
        /// Identifiers of bits whose action has been started and whose mask bits were still set at
        /// the last change. The list is also the lock object for every access to itself.
        /// </summary>
        private readonly List<BitActionEntry> _bitStatusList;

        /// <summary>
        /// Removes the handler that the constructor attached to the device workspace, then logs the
        /// deletion.
        /// </summary>
        ~BitActionManager()
        {
            _workspaceDirector.GetWorkspace(_workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device))
                .NotifyValueChanged -= OnValueChanged;
            var logEntry = new LogEntry("BitActionManager deleted",
                new List<string> { "General", "LifetimeManagement" },
                null, TraceEventType.Information);
            _eventLogger.Log(logEntry);
        }

        public BitActionManager(IWorkspaceDirector workspaceDirector, IActionHandler actionHandler,
            IEddService eddService, ILogger eventLogger, IActionConfigureCallback unsolicitedUICallback,
            object unsolicitedUICallbackState)
        {
            _workspaceDirector = workspaceDirector;
            _actionHandler = actionHandler;
            _eddService = eddService;
            _eventLogger = eventLogger;
            _unsolicitedUICallback = unsolicitedUICallback;
            _unsolicitedUICallbackState = unsolicitedUICallbackState;
            _bitStatusList = new List<BitActionEntry>();
            var logEntry = new LogEntry("BitActionManager created",
                new List<string> { "General", "LifetimeManagement" },
                null, TraceEventType.Information);
            _eventLogger.Log(logEntry);
            // The handler is attached last, so a notification that arrives at once finds every
            // field already assigned.
            _workspaceDirector.GetWorkspace(_workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device))
                .NotifyValueChanged += OnValueChanged;
        }

        /// <summary>
        /// Each entry in the change list is handled on its own. An exception is logged and the loop
        /// moves on to the next entry, except ObjectDisposedException, which ends all processing of
        /// this notification.
        /// </summary>
        public void OnValueChanged(ValueChangedEventArgs e)
        {
            foreach (var vc in e.ValueList)
            {
                try
                {
                    var value = vc.Value;
                    // Values whose quality is an error are skipped, so a bad read never starts or
                    // clears a bit action.
                    if (value.Quality.IsError)
                    {
                        continue;
                    }

                    var bitReferenceIdentifier = vc.ReferenceIdentifier;
                    var referenceIdentifierBuilder = new ReferenceIdentifierBuilder();

                    // Only values that are both keyed as a bit-enum item and typed BitEnumerated
                    // by the EDD service can carry bit actions.
                    if (bitReferenceIdentifier.ValueAccessKey.KeyElements.Last().ItemType !=
                        ItemTypeEnum.BitEnumItemType ||
                        _eddService.GetParameterTypeAndSize(vc.ReferenceIdentifier, vc.Context).Type !=
                        VariableTypeEnum.BitEnumerated)
                    {
                        continue;
                    }

                    // One call context serves the child lookup and every action invoked for this
                    // value. The finally block destroys it even when enumeration or invocation
                    // throws.
                    var innerContext = _workspaceDirector.CallContextManager.CreateCallContext(
                        _workspaceDirector.GetWorkspace(
                            _workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device)), vc.Context.Context,
                        "Finding bit actions");

                    try
                    {
                        // The key elements are copied so the changed value's own identifier is
                        // left unchanged. Adding an ActionItemType element with index 0 turns the
                        // key into one that addresses this variable's action children.
                        var keyElements = new List<ReferenceIdentifierElement>(bitReferenceIdentifier.ValueAccessKey
                            .KeyElements);
                        keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.ActionItemType, 0));
                        var childrenSpecifier =
                            new EddChildrenSpecifier(
                                new AttributeKeywordReferenceIdentifier(ItemTypeEnum.ActionItemType,
                                    new CompoundKey(keyElements)), innerContext);

                        using (var actionDef = _eddService.GetChildren(childrenSpecifier).GetEnumerator())
                        {
                            while (actionDef.MoveNext())
                            {
                                var current = actionDef.Current;
                                // Children without a BitActions feature are ignored. For those
                                // that have one, its value is the method id passed to
                                // UpdateBitStatus.
                                var methodFeature = current.LookUpFeature(FeatureType.BitActions);
                                if (!methodFeature.IsDefined)
                                {
                                    continue;
                                }

                                var enabled = false;
                                // The child's Value feature gives the bit mask it watches.
                                var bitMask = Convert.ToUInt32(current.LookUpFeature(FeatureType.Value).Value);

                                if (value.Data == null)
                                {
                                    continue;
                                }

                                var bitValue = Convert.ToUInt32(value.Data);

                                // Enabled only when every bit in the mask is set. With mask 0x06
                                // and data 0x0E, the AND gives 0x06, so the bit is enabled. With
                                // data 0x0A, the AND gives 0x02, so it is disabled.
                                if ((bitMask & bitValue) == bitMask)
                                {
                                    enabled = true;
                                }

                                // Builds a per-bit identifier keyed by the mask, which
                                // UpdateBitStatus uses to find the bit in _bitStatusList.
                                var bitIdentifier = referenceIdentifierBuilder.MakeFullValueReferenceIdentifier(
                                    bitReferenceIdentifier, ItemTypeEnum.BitEnumBitItemType, bitMask);
                                UpdateBitStatus(bitIdentifier, Convert.ToUInt32(methodFeature.Value), enabled,
                                    innerContext);
                            }
                        }
                    }
                    finally
                    {
                        _workspaceDirector.CallContextManager.DestroyCallContext(innerContext.CallHandle,
                            "bit actions complete");
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Stops the whole notification and leaves the remaining entries unprocessed.
                    return;
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry("Exception caught trying to run BitActions",
                        new List<string> { "Configuration" },
                        new Dictionary<string, object>
                        {
                            { "Exception", ex },
                            { "ValueChange", vc },
                        });
                    _eventLogger.Log(logEntry);
                }
            }
        }

        /// <summary>
        /// Makes the stored state follow the bit. A cleared bit drops its entry. A set bit that has
        /// no entry gets one added, and then its action is invoked synchronously in the given
        /// context.
        /// </summary>
        private void UpdateBitStatus(IdedValueItemReferenceIdentifier bitReferenceIdentifier, uint methodId,
            bool bitEnabled, CallHandleContext context)
        {
            var lockObject = _bitStatusList;

            // Clearing removes only the first matching entry, so the next time the bit is set its
            // action runs again. A bit with no entry changes nothing.
            if (!bitEnabled)
            {
                lock (lockObject)
                {
                    for (var i = 0; i < _bitStatusList.Count; ++i)
                    {
                        if (((ReferenceIdentifier)bitReferenceIdentifier).Equals(
                                (ReferenceIdentifier)_bitStatusList[i].Identifier))
                        {
                            _bitStatusList.RemoveAt(i);
                            return;
                        }
                    }
                }

                return;
            }

            var alreadyActive = false;

            lock (lockObject)
            {
                // Exactly one matching entry means the action already ran for this set state, so
                // nothing is invoked.
                if (_bitStatusList.Count(bits =>
                        ((ReferenceIdentifier)bits.Identifier).Equals((ReferenceIdentifier)bitReferenceIdentifier)) ==
                    1)
                {
                    alreadyActive = true;
                }
            }

            if (alreadyActive)
            {
                return;
            }

            lock (lockObject)
            {
                // The entry is added before the action runs. If the invocation throws, the entry
                // stays, and the action is not retried until the bit clears.
                _bitStatusList.Add(new BitActionEntry(bitReferenceIdentifier));
            }

            // The action identifier is built from the bit identifier plus the method id, with item
            // type BitEnumBitActionItemType.
            var actionSpecifier = new InvokeActionSpecifier(
                new ReferenceIdentifierBuilder().MakeFullNonValueReferenceIdentifier(bitReferenceIdentifier,
                    ItemTypeEnum.BitEnumBitActionItemType, methodId),
                _workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), _unsolicitedUICallback,
                _unsolicitedUICallbackState, context.Context, false);

            // The callback does nothing, because EndInvokeAction is called right after
            // BeginInvokeAction. That makes this method, and the change handler above it, wait for
            // the action to finish.
            AsyncCallback callback = obj => { };

            var asyncResult = _actionHandler.BeginInvokeAction(actionSpecifier,
                _workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), context, callback, null);
            _actionHandler.EndInvokeAction(asyncResult);
        }
    }
}
