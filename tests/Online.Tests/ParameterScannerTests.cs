/*
 * Checks ParameterScanner's bookkeeping for one device scan without a device. A test starts a scan
 * for a list of references, feeds values in as a data source would through ApplySourceValues, then
 * inspects progress, the queued work items and the completed async result. CounterResolver stands
 * in for the write handler; every member but ResolveReference throws, so any other call fails the
 * test. The cases cover completion once each reference has a value, the counters left out after a
 * communication error, and failure on a surplus value or on a counter lookup that throws.
 */
extern alias ConfigurationCommon;

using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using Xunit;
using OperationRequest = ConfigurationCommon::IRequestContext;
using AsyncRefIdPair = ConfigurationCommon::IReferenceRequestSource;

namespace Online.Tests
{
    /// <summary>
    /// The scan's bookkeeping as the data source feeds it: each finished read hands its values in, and
    /// the scan ends when every parameter has one.
    /// </summary>
    public class ParameterScannerTests
    {
        /// <summary>
        /// Device id passed to every scan here.
        /// </summary>
        private static readonly SystemId Pt301 = new SystemId("PT-301");

        // Both counters (they resolve to themselves) and the pressure (it resolves to the first counter).
        private static readonly IdedValueItemReferenceIdentifier SecondCounter = new IdedValueItemReferenceIdentifier(0x400F, ItemTypeEnum.Variable);

        /// <summary>A write handler of which the scan asks only the change counter a reference belongs to.</summary>
        private class CounterResolver : IWriteHandler
        {
            /// <summary>Set where the description the counter is looked up in can't be read.</summary>
            public bool DescriptionFails;

            /// <summary>
            /// Throws a StatusException when DescriptionFails is set; otherwise SecondCounter
            /// resolves to itself and every other reference, Pressure included, to
            /// ConfigChangeCounter.
            /// </summary>
            public IdedValueItemReferenceIdentifier ResolveReference(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context) =>
                DescriptionFails ? throw new StatusException(new Status(null, StatusType.Unknown, false)) :
                referenceIdentifier.ValueAccessKeyEquals(SecondCounter) ? SecondCounter : Items.ConfigChangeCounter;

            /// <summary>
            /// These throw NotSupportedException, so a scanner call to any of them fails the test.
            /// </summary>
            public Type ValueType => throw new NotSupportedException();
            public bool IsReady => throw new NotSupportedException();
            public AsyncRefIdPair CreateWriteRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, WriteValueInfo writeValue, CallHandleContext context, RequestOperation requestOperation, ref IItemValueProvider itemValueProvider, AsyncResult<GetSourceValueResult> asyncResult, uint transactionId) => throw new NotSupportedException();
            public DataQuality ParseResponseQuality(AsyncRefIdPair request, ResponseBase response, out List<ParsedResponseEntry> entries, out long timestamp) => throw new NotSupportedException();
            public OperationRequest CreateSendRequest(CallHandleContext context, SendRequestPayload payload) => throw new NotSupportedException();
            public OperationRequest CreateReadRequest(CallHandleContext context, uint commandNumber) => throw new NotSupportedException();
            public IEnumerable<WriteValueInfo> FilterWriteValues(IEnumerable<WriteValueInfo> writeValues, CallHandleContext context) => throw new NotSupportedException();
            public bool TryGetPayload(out SendRequestPayload payload) => throw new NotSupportedException();
            public bool TryGetPendingReferences(CallHandleContext context, List<IdedValueItemReferenceIdentifier> referenceIdentifiers, out List<IdedValueItemReferenceIdentifier> pendingReferences) => throw new NotSupportedException();
            public Status InterpretCommunicationResult(AsyncRefIdPair request, ResponseBase response, out CommunicationResponse communicationResponse) => throw new NotSupportedException();
            public bool IsReferenceSupported(IdedValueItemReferenceIdentifier referenceIdentifier) => throw new NotSupportedException();
        }

        /// <summary>
        /// A good-quality value stamped with the current UTC time.
        /// </summary>
        private static SourceValue Good(object value) => new SourceValue(value, new DataQuality(QualityEnum.Good), DateTime.UtcNow);

        /// <summary>
        /// A value-less result with device-communication-error quality, as from a read that got no
        /// reply.
        /// </summary>
        private static SourceValue NoReply() =>
            new SourceValue(null, new DataQuality(QualityEnum.DeviceCommunicationError, new Status(null, StatusType.DeviceCommunication, false)), DateTime.UtcNow);

        [Fact]
        public void TheScanEndsWhenEveryParameterHasAValueAndDropsTheCountersAfterACommunicationError()
        {
            // pool.Items records the work the scanner queues, which the asserts below count.
            var pool = new HeldWorkPool();
            var scanner = new ParameterScanner(null, new RecordingLogger(), null, pool);
            scanner.SetDataSource(null, new CounterResolver());
            var progressEvents = 0;
            // Each completed-handler call is counted; at least three are expected by the end.
            scanner.AddCompletedHandler(() => progressEvents++);
            var scan = new AsyncResult<ScanDeviceSourceValueResult>(ar => { }, null);
            var context = new CallHandleContext(1, new DefaultCallContext(new TestUser(), "scan"));

            // Three references: both counters and the pressure; starting the scan queues one work
            // item.
            scanner.ScanSourceValuesAsync(new[] { Items.ConfigChangeCounter, SecondCounter, Items.Pressure }, Pt301, context, scan);
            Assert.Single(pool.Items);

            // Values pair with references by position; a value for a reference the scan does not wait
            // for, or a second one, counts nothing.
            scanner.ApplySourceValues(new[] { Items.ConfigChangeCounter, Items.Tag }, new[] { Good(7u), Good("PT-301") });
            // ConfigChangeCounter already has its 7, so this second value is ignored; with
            // SecondCounter's 1 the count reaches 2.
            scanner.ApplySourceValues(new[] { Items.ConfigChangeCounter, SecondCounter }, new[] { Good(8u), Good(1u) });
            // Three work items are the one queued at start plus one for each of the two counted
            // values.
            var progress = scanner.GetScanDeviceProgress();
            Assert.Equal(3, progress.ScannableParametersCount);
            Assert.Equal(2, progress.ScannedParametersCount);
            Assert.True(progress.IsInProgress);
            Assert.False(scan.IsCompleted);
            // Each value but the last asks for the next read.
            Assert.Equal(3, pool.Items.Count);

            // A failed read still gives the pressure its value, so every parameter now has one and
            // the scan completes.
            scanner.ApplySourceValues(new[] { Items.Pressure }, new[] { NoReply() });

            Assert.True(scan.IsCompleted);
            var result = scan.EndInvoke();
            // The scan succeeds overall despite the failed read.
            Assert.True(result.Status.IsSuccessful);
            // A read failed on the link, so no counter value is reported (it would claim a
            // consistent snapshot); the other values are.
            Assert.Equal(new[] { Items.Pressure }, result.Results.Select(r => r.RefId));
            Assert.False(scanner.GetScanDeviceProgress().IsInProgress);
            Assert.True(progressEvents >= 3);
        }

        [Fact]
        public void MoreValuesThanReferencesEndTheScanAsFailed()
        {
            var scanner = new ParameterScanner(null, new RecordingLogger(), null, new HeldWorkPool());
            var scan = new AsyncResult<ScanDeviceSourceValueResult>(ar => { }, null);
            scanner.ScanSourceValuesAsync(new[] { Items.ConfigChangeCounter, Items.Pressure }, Pt301, new CallHandleContext(1, new DefaultCallContext(new TestUser(), "scan")), scan);

            // One reference gets two values; the surplus fails the whole scan and ends it instead
            // of being ignored.
            scanner.ApplySourceValues(new[] { Items.ConfigChangeCounter }, new[] { Good(7u), Good(1.5f) });

            Assert.True(scan.IsCompleted);
            Assert.False(scan.EndInvoke().Status.IsSuccessful);
            Assert.False(scanner.GetScanDeviceProgress().IsInProgress);
        }

        [Fact]
        public void AScanWhoseCountersCannotBeResolvedAfterACommunicationErrorEndsAsFailed()
        {
            var scanner = new ParameterScanner(null, new RecordingLogger(), null, new HeldWorkPool());
            // The resolver throws on every lookup, standing for a description that can't be read.
            scanner.SetDataSource(null, new CounterResolver { DescriptionFails = true });
            var scan = new AsyncResult<ScanDeviceSourceValueResult>(ar => { }, null);
            scanner.ScanSourceValuesAsync(new[] { Items.Pressure }, Pt301, new CallHandleContext(1, new DefaultCallContext(new TestUser(), "scan")), scan);

            // After this communication error the counters can't be resolved, so the scan completes
            // with a failed status.
            scanner.ApplySourceValues(new[] { Items.Pressure }, new[] { NoReply() });

            Assert.True(scan.IsCompleted);
            Assert.False(scan.EndInvoke().Status.IsSuccessful);
        }
    }
}
