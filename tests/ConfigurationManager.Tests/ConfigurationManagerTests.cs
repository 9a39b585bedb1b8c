/*
 * Drives the configuration manager through its Begin/End pairs against a real scaled workspace
 * director, call context manager and pool, with every other collaborator replaced by a stub. The
 * recording stubs append "name.Method" to the shared calls queue, and Count checks these entries.
 * The header and resolver stubs read the mutable header and resolvers fields at call time, so a
 * test sets them before its call. Run starts an operation, waits for its callback and then calls
 * the matching End method. Workspace reads and transfer-operator requests go to their own
 * collections so the tests can check which workspace or views each request reached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using Xunit;
using Manager = Velledex.CCS.Configuration.Implementation.ConfigurationManager;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// 039's ConfigurationManager built with 114's argument shape on 137's ScaledWorkspaceDirector
    /// and CallContextManager and a configuration thread pool; the device and edit workspaces, the
    /// resolvers, the reference list builder and the scheduler are doubles that record what reaches
    /// them.
    /// </summary>
    public class ConfigurationManagerTests : IDisposable
    {
        private static readonly SystemId System = new SystemId("hart-1");
        /// <summary>
        /// Pv's item id is 0x4014, which is 16404. The workspace stub answers each read with the
        /// item id itself, so an unscaled read of Pv gives 16404.0.
        /// </summary>
        private static readonly IdedValueItemReferenceIdentifier Pv = new IdedValueItemReferenceIdentifier(0x4014, ItemTypeEnum.Variable);
        /// <summary>
        /// One shared instance, so a test can use Assert.Same to show that the manager passed this
        /// status object through rather than building a new one.
        /// </summary>
        private static readonly Status Good = new Status(null, StatusType.Success, true);

        private readonly RecordingLogger logger = new RecordingLogger();
        /// <summary>
        /// The director and the manager get this same instance, so WorkspaceOf and the release
        /// checks see the contexts that operations register.
        /// </summary>
        private readonly CallContextManager callContexts;
        private readonly ScaledWorkspaceDirector director;
        private readonly Pool pool;
        private readonly WorkspaceHandle deviceHandle = new WorkspaceHandle(1, WorkspaceId.Device);
        private readonly WorkspaceHandle editHandle = new WorkspaceHandle(2, WorkspaceId.Edit);
        private readonly IWorkspace device;
        private readonly IWorkspace edit;
        /// <summary>
        /// The stubs are called from pool and Task.Run threads, so the queue has to be concurrent.
        /// </summary>
        private readonly ConcurrentQueue<string> calls = new ConcurrentQueue<string>();
        private readonly Manager manager;

        /// <summary>What the device description's header information answers.</summary>
        private Func<GetHeaderInformationResult> header = () => new GetHeaderInformationResult(Good, null);

        /// <summary>The reads the workspaces were asked for: item id and workspace of the call.</summary>
        private readonly ConcurrentQueue<Tuple<uint, WorkspaceId>> reads = new ConcurrentQueue<Tuple<uint, WorkspaceId>>();

        /// <summary>The attribute resolvers the locator hands out for a request.</summary>
        private Func<EddAttributesSpecifier, IEnumerable<AttributeResolverContainer>> resolvers;

        /// <summary>What the transfer-config operator factory was asked for.</summary>
        private readonly List<Tuple<WorkspaceId, IView, IView>> operators = new List<Tuple<WorkspaceId, IView, IView>>();

        /// <summary>
        /// The director gets both workspaces before the manager is built, and the same
        /// subscriptions double is handed to both.
        /// </summary>
        public ConfigurationManagerTests()
        {
            callContexts = new CallContextManager(logger);
            pool = new Pool(logger);
            device = NewWorkspace(deviceHandle);
            edit = NewWorkspace(editHandle);
            // ToScaledValue doubles its third argument and every other scaling call gives null. A
            // raw read of 16404.0 therefore comes back as 32808.0.
            var scaling = Stub.Of<IScalingValueResolver>(c => c.MethodName == "ToScaledValue" ? (object)((double)c.Args[2] * 2) : null);
            director = new ScaledWorkspaceDirector(new DeviceOnlineView(System), scaling, callContexts, new ConfigActivityManager(), logger);
            var subscriptions = Recording<ISubscriptionManager>("subscriptions");
            director.SubscriptionManager = subscriptions;
            director.AddWorkspaces(Tuple.Create(WorkspaceId.Device, device));
            director.AddWorkspaces(Tuple.Create(WorkspaceId.Edit, edit));

            // The header and resolvers fields are wrapped in lambdas instead of being passed as
            // values, so a test can replace them after construction.
            manager = new Manager(
                System,
                Recording<IReferenceListBuilder>("reference list builder"),
                Recording<IActionHandler>("action handler"),
                Stub.Of<IAttributeResolverLocator>(c => c.MethodName == "GetAttributeResolvers" ? resolvers((EddAttributesSpecifier)c.Args[0]) : null),
                director,
                null,
                subscriptions,
                callContexts,
                logger,
                Recording<IEddService>("edd service"),
                Recording<IDynamicVariableScheduler>("scheduler"),
                Recording<IDeviceValueReader>("value reader"),
                Recording<IDdTemplateApplier>("template applier"),
                new HeaderInformation(() => header()),
                pool,
                Stub.Of<ITransferConfigOperatorFactory>(c =>
                {
                    // List is not thread-safe, and the factory can be called from a configuration
                    // pool thread.
                    lock (operators)
                    {
                        operators.Add(Tuple.Create((WorkspaceId)c.Args[0], (IView)c.Args[1], (IView)c.Args[2]));
                    }

                    // Every request gets a fresh operator, so three transfers lead to three
                    // "operator.Dispose" entries.
                    return NewTransferOperator();
                }),
                false,
                new HartProtocol(5));
        }

        public void Dispose()
        {
            // The manager is disposed first, while the pool it was given is still alive. In the
            // Dispose test this is its third Dispose.
            manager.Dispose();
            pool.Dispose();
        }

        /// <summary>A collaborator that only records the calls made to it.</summary>
        private T Recording<T>(string name) => Stub.Of<T>(c =>
        {
            // Every member returns null, so a getter or method with a result answers null, e.g.
            // the scheduler's calls are recorded as "scheduler.PausePolling".
            calls.Enqueue(name + "." + c.MethodName);
            return null;
        });

        /// <summary>
        /// The handle is looked up among the live call contexts. Once a context is released,
        /// GetCallContext throws KeyNotFoundException, as the failure test relies on.
        /// </summary>
        private WorkspaceId WorkspaceOf(CallHandleContext context) => callContexts.GetCallContext(context.CallHandle).Workspace.WorkspaceHandle.WorkspaceId;

        /// <summary>A workspace whose values are the item id of the read variable (as a double), completed on another thread.</summary>
        private IWorkspace NewWorkspace(WorkspaceHandle handle) => Stub.Of<IWorkspace>(c =>
        {
            switch (c.MethodName)
            {
                case "get_WorkspaceHandle":
                    return handle;
                case "BeginGetValue":
                    // The item id and the workspace come from the last key element and the call
                    // context, and are recorded before the read completes.
                    var reference = (IdedValueItemReferenceIdentifier)c.Args[0];
                    reads.Enqueue(Tuple.Create(reference.ValueAccessKey.KeyElements.Last().ItemId, WorkspaceOf((CallHandleContext)c.Args[1])));
                    var read = new AsyncResult<Value>((AsyncCallback)c.Args[2], c.Args[3]);
                    // Completion runs on Task.Run, so the manager's callback always arrives on
                    // another thread rather than inside BeginGetValue.
                    Task.Run(() => read.SetAsCompleted(new Value { Data = (double)reference.ValueAccessKey.KeyElements.Last().ItemId }, null, false));
                    return read;
                case "EndGetValue":
                    return ((AsyncResult<Value>)c.Args[0]).EndInvoke();
                default:
                    return null;
            }
        });

        /// <summary>
        /// A transfer completes before Begin returns. GetWorkspace hands back the device workspace,
        /// and every other call (including Dispose) is recorded as "operator.X".
        /// </summary>
        private ITransferConfigOperator NewTransferOperator() => Stub.Of<ITransferConfigOperator>(c =>
        {
            switch (c.MethodName)
            {
                case "GetWorkspace":
                    return device;
                case "BeginTransferConfig":
                    var transfer = new AsyncResult<TransferConfigResult>((AsyncCallback)c.Args[2], c.Args[3]);
                    // The true flag marks the completion as synchronous, so this path, unlike the
                    // workspace reads, calls back on the caller's thread.
                    transfer.SetAsCompleted(new TransferConfigResult(Good, null), null, true);
                    return transfer;
                case "EndTransferConfigResult":
                    return ((AsyncResult<TransferConfigResult>)c.Args[0]).EndInvoke();
                default:
                    calls.Enqueue("operator." + c.MethodName);
                    return null;
            }
        });

        private static CallContext NewContext() => new DefaultCallContext(new UserContext("operator"), "test");

        /// <summary>
        /// The callback's IAsyncResult is passed to End. If the callback never fires within 20 s,
        /// the test fails instead of hanging.
        /// </summary>
        private static TResult Run<TResult>(Func<AsyncCallback, IAsyncResult> begin, Func<IAsyncResult, TResult> end)
        {
            var done = new TaskCompletionSource<IAsyncResult>();
            // TrySetResult rather than SetResult, so a second invocation of the callback does not
            // throw.
            begin(ar => done.TrySetResult(ar));
            Assert.True(done.Task.Wait(20000), "the operation did not complete");
            return end(done.Task.Result);
        }

        /// <summary>
        /// The exception is thrown from inside GetAttributes for every requested attribute. This
        /// lets a test check how the manager maps each kind of exception onto the attributes it
        /// covered.
        /// </summary>
        private static IAttributeResolver Throwing(Exception exception) => new Resolver((a, context) => throw exception);

        /// <summary>The header information of the device description (a collaborator that may throw; Mono's proxies can't pass a StatusException on).</summary>
        private sealed class HeaderInformation : IHeaderInformationProvider
        {
            private readonly Func<GetHeaderInformationResult> answer;

            public HeaderInformation(Func<GetHeaderInformationResult> answer)
            {
                this.answer = answer;
            }

            public GetHeaderInformationResult GetHeaderInformation() => answer();
        }

        /// <summary>An attribute resolver answering each attribute asked of it.</summary>
        private class Resolver : IAttributeResolver
        {
            private readonly Func<AttributeSpecifier, CallHandleContext, AttributeResult> answer;

            public Resolver(Func<AttributeSpecifier, CallHandleContext, AttributeResult> answer)
            {
                this.answer = answer;
            }

            /// <summary>
            /// ToList runs answer for every attribute while GetAttributes is still running, so a
            /// throwing answer fails this call rather than a later enumeration.
            /// </summary>
            public IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context) =>
                attributesSpecifier.Attributes.Select(a => answer(a, context)).ToList();

            /// <summary>
            /// Claims every attribute of every item, so routing rests only on the containers the
            /// resolvers field returns.
            /// </summary>
            public bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName) => true;

            public bool CanResolveOrphanAttribute() => false;
        }

        /// <summary>A resolver whose attributes can be set; it records the value and the workspace of each set.</summary>
        private sealed class WritableResolver : Resolver, IWritableAttributeResolver
        {
            public readonly List<Tuple<object, WorkspaceId>> Sets = new List<Tuple<object, WorkspaceId>>();
            private readonly Func<CallHandleContext, WorkspaceId> workspaceOf;

            /// <summary>
            /// Reads answer null for every attribute; only SetAttribute does anything.
            /// </summary>
            public WritableResolver(Func<CallHandleContext, WorkspaceId> workspaceOf) : base((a, c) => null)
            {
                this.workspaceOf = workspaceOf;
            }

            public SetAttributeResult SetAttribute(SetAttributeSpecifier attributeSpecifier, CallHandleContext context)
            {
                // The workspace is taken from the call context while the set is running, before
                // the manager releases it.
                Sets.Add(Tuple.Create(attributeSpecifier.Value, workspaceOf(context)));
                return new SetAttributeResult(Good);
            }
        }

        /// <summary>
        /// Counts exact matches only, so "scheduler.PausePolling" does not match
        /// "scheduler.ResumePolling".
        /// </summary>
        private int Count(string call) => calls.Count(c => c == call);

        [Fact]
        public void Reads_a_value_from_the_device_workspace_scaled_with_polling_paused_meanwhile()
        {
            // The specifier names the device workspace handle, so the read goes through the device
            // workspace.
            var result = Run(cb => manager.BeginGetValue(new GetValueSpecifier(Pv, deviceHandle, NewContext()), cb, null), manager.EndGetValue);

            Assert.True(result.Status.IsSuccessful);
            // 0x4014 is 16404, and the scaling stub doubles it to 32808.0.
            Assert.Equal((double)0x4014 * 2, result.Value.Data);
            Assert.Equal(Tuple.Create(0x4014u, WorkspaceId.Device), Assert.Single(reads));
            // The pause has already been recorded when End returns. The resume is awaited because
            // it can land after the callback.
            Assert.Equal(1, Count("scheduler.PausePolling"));
            Assert.True(Wait.Until(() => Count("scheduler.ResumePolling") == 1));
        }

        [Fact]
        public void A_failing_operation_ends_with_its_status_or_a_general_error_and_releases_its_call_context()
        {
            var failure = new Status(ConfigurationStatusCode.ItemNotFound, StatusType.Error, false);
            // A StatusException keeps its own status object, while any other exception becomes
            // GeneralConfigurationError. The next call is checked for the second case.
            header = () => throw new StatusException(failure);
            var specific = Run(cb => manager.BeginGetHeaderInformation(new GetHeaderInformationSpecifier(NewContext()), cb, null), manager.EndGetHeaderInformation);

            header = () => throw new InvalidOperationException("broken");
            var general = Run(cb => manager.BeginGetHeaderInformation(new GetHeaderInformationSpecifier(NewContext()), cb, null), manager.EndGetHeaderInformation);

            Assert.Same(failure, specific.Status);
            Assert.Equal(ConfigurationStatusCode.GeneralConfigurationError, general.Status.StatusData);
            // Every operation, the failing ones included, pauses polling once and resumes it once.
            Assert.True(Wait.Until(() => Count("scheduler.ResumePolling") == 2));
            Assert.Equal(2, Count("scheduler.PausePolling"));
            // Both calls' contexts (handles 1 and 2) are gone.
            Assert.Throws<KeyNotFoundException>(() => callContexts.GetCallContext(1));
            Assert.Throws<KeyNotFoundException>(() => callContexts.GetCallContext(2));
        }

        [Fact]
        public void Dispose_ends_polling_and_releases_the_services_once_then_refuses_calls()
        {
            // A second Dispose must not end polling or release the services again; the counts
            // below each stay at 1.
            manager.Dispose();
            manager.Dispose();

            Assert.Equal(1, Count("scheduler.EndPolling"));
            Assert.Equal(1, Count("edd service.Dispose"));
            Assert.Equal(1, Count("value reader.Dispose"));
            Assert.Equal(1, Count("action handler.Dispose"));
            // The refusal is thrown from Begin itself, before any callback.
            Assert.Throws<ObjectDisposedException>(() => manager.BeginGetTopLevelMenus(new GetTopLevelMenuSpecifier(Pv, NewContext()), _ => { }, null));
        }

        [Fact]
        public void Attributes_of_a_failing_resolver_carry_its_error_while_the_others_are_read()
        {
            // Four containers share the five attributes between them: three have throwing
            // resolvers (a status error, a disposal, a plain exception) and one has a working
            // resolver.
            resolvers = spec => new[]
            {
                new AttributeResolverContainer(Throwing(new StatusException(new Status(ConfigurationStatusCode.ItemNotFound, StatusType.Error, false))),
                    new EddAttributesSpecifier(spec.DdItemReferenceIdentifier, new[] { new AttributeSpecifier(AttributeNameEnum.Label), new AttributeSpecifier(AttributeNameEnum.Help) }, spec.Context)),
                new AttributeResolverContainer(Throwing(new ObjectDisposedException("resolver")),
                    new EddAttributesSpecifier(spec.DdItemReferenceIdentifier, new[] { new AttributeSpecifier(AttributeNameEnum.Validity) }, spec.Context)),
                new AttributeResolverContainer(Throwing(new InvalidOperationException("broken")),
                    new EddAttributesSpecifier(spec.DdItemReferenceIdentifier, new[] { new AttributeSpecifier(AttributeNameEnum.Handling) }, spec.Context)),
                new AttributeResolverContainer(new Resolver((a, _) => new AttributeResult(Good, "kPa", a.AttributeName)),
                    new EddAttributesSpecifier(spec.DdItemReferenceIdentifier, new[] { new AttributeSpecifier(AttributeNameEnum.Units) }, spec.Context)),
            };
            var requested = new[] { AttributeNameEnum.Label, AttributeNameEnum.Help, AttributeNameEnum.Validity, AttributeNameEnum.Handling, AttributeNameEnum.Units }
                .Select(a => new AttributeSpecifier(a)).ToList();

            var result = Run(cb => manager.BeginGetAttributes(new GetAttributesSpecifier(Pv, editHandle, requested, NewContext()), cb, null), manager.EndGetAttributes);

            // ToDictionary throws on a duplicate name, so this also checks that each attribute is
            // answered only once.
            var byName = result.AttributeResults.ToDictionary(r => r.AttributeName);
            Assert.Equal(5, byName.Count);
            Assert.Equal(ConfigurationStatusCode.ItemNotFound, byName[AttributeNameEnum.Label].Status.StatusData);
            Assert.Equal(ConfigurationStatusCode.ItemNotFound, byName[AttributeNameEnum.Help].Status.StatusData);
            // An ObjectDisposedException maps to CommonStatus.ObjectDisposed, and an unexpected
            // exception maps to UnhandledException, not to the general configuration error.
            Assert.Equal(CommonStatus.ObjectDisposed, byName[AttributeNameEnum.Validity].Status.StatusData);
            Assert.Equal(ConfigurationStatusCode.UnhandledException, byName[AttributeNameEnum.Handling].Status.StatusData);
            Assert.Equal("kPa", byName[AttributeNameEnum.Units].Value);
        }

        [Fact]
        public void On_a_hart_device_online_only_device_attributes_are_read_in_the_device_workspace()
        {
            // The resolver answers each attribute with the workspace id of its call context, so
            // the results show where each read ran.
            resolvers = spec => new[] { new AttributeResolverContainer(new Resolver((a, context) => new AttributeResult(Good, WorkspaceOf(context), a.AttributeName)), spec) };
            var requested = new[] { new AttributeSpecifier(AttributeNameEnum.Label), new AttributeSpecifier(AttributeNameEnum.ReferenceArrayElement) };

            var result = Run(cb => manager.BeginGetAttributes(new GetAttributesSpecifier(Pv, deviceHandle, requested, NewContext()), cb, null), manager.EndGetAttributes);

            Assert.Equal(new[] { AttributeNameEnum.Label, AttributeNameEnum.ReferenceArrayElement }, result.AttributeResults.Select(r => r.AttributeName).ToArray());
            // The request named the device handle, yet Label is read in Edit and only
            // ReferenceArrayElement is read in Device.
            Assert.Equal(new object[] { WorkspaceId.Edit, WorkspaceId.Device }, result.AttributeResults.Select(r => r.Value).ToArray());

            // Asked for on its own, Label is still read in Edit, so the routing does not depend on
            // what else is requested.
            var labelOnly = Run(cb => manager.BeginGetAttributes(new GetAttributesSpecifier(Pv, deviceHandle, requested.Take(1), NewContext()), cb, null), manager.EndGetAttributes);
            Assert.Equal(WorkspaceId.Edit, Assert.Single(labelOnly.AttributeResults).Value);
        }

        [Fact]
        public void The_item_id_of_a_variables_member_is_the_variables_id()
        {
            // The compound key is variable 0x4014 followed by member element 2.
            var member = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Member, new CompoundKey(new List<ReferenceIdentifierElement>
                { new ReferenceIdentifierElement(ItemTypeEnum.Variable, 0x4014), new ReferenceIdentifierElement(ItemTypeEnum.Member, 2) }));
            // The real item id resolver is used here, with recording and null-answering
            // collaborators.
            var itemIds = new Velledex.CCS.Configuration.Common.AttributeResolver.ItemIdAttributeResolver(
                Recording<IEddService>("edd service"), Stub.Of<IAttributeValueErrorHandlerLocator>(c => null), logger);
            resolvers = spec => new[] { new AttributeResolverContainer(itemIds, spec) };

            var result = Run(cb => manager.BeginGetAttributes(new GetAttributesSpecifier(member, editHandle, new[] { new AttributeSpecifier(AttributeNameEnum.ItemId) }, NewContext()), cb, null), manager.EndGetAttributes);

            var itemId = Assert.Single(result.AttributeResults);
            Assert.True(itemId.Status.IsSuccessful, itemId.Status.ToString());
            // The member's item id is the variable's 0x4014, not the member element 2.
            Assert.Equal(0x4014u, itemId.Value);
        }

        [Fact]
        public void An_attribute_is_set_through_the_first_writable_resolver_only()
        {
            var set = new SetAttributeSpecifier(Pv, editHandle, new AttributeSpecifier(AttributeNameEnum.ViewMin), 0.0, NewContext());

            // The only resolver cannot be written to, which gives AttributeNotWritable.
            resolvers = spec => new[] { new AttributeResolverContainer(new Resolver((a, _) => null), spec) };
            var refused = Run(cb => manager.BeginSetAttribute(set, cb, null), manager.EndSetAttribute);

            // The resolver records the value 0.0 and the Edit workspace taken from the call
            // context.
            var writable = new WritableResolver(WorkspaceOf);
            resolvers = spec => new[] { new AttributeResolverContainer(writable, spec) };
            var written = Run(cb => manager.BeginSetAttribute(set, cb, null), manager.EndSetAttribute);

            // With no resolver at all, End returns null rather than a result with an error status.
            resolvers = spec => new AttributeResolverContainer[0];
            var unresolved = Run(cb => manager.BeginSetAttribute(set, cb, null), manager.EndSetAttribute);

            Assert.Equal(ConfigurationStatusCode.AttributeNotWritable, refused.Status.StatusData);
            Assert.Same(Good, written.Status);
            Assert.Equal(Tuple.Create((object)0.0, WorkspaceId.Edit), Assert.Single(writable.Sets));
            Assert.Null(unresolved);
        }

        [Fact]
        public void A_transfer_downloads_from_offline_to_online_and_uploads_the_other_way()
        {
            var systemId = new SystemId("hart-1");
            // Both end points use the same system id as the manager, built as a separate but equal
            // instance.
            TransferConfigResult Transfer(ViewEnum from, ViewEnum to) =>
                Run(cb => manager.BeginTransferConfig(new TransferConfigSpecifier(new TransferConfigEndPoint(systemId, from), new TransferConfigEndPoint(systemId, to), NewContext(), false), cb, null), manager.EndTransferConfig);

            // Only the first transfer's status is checked. The other two are checked through the
            // operator requests they make.
            Assert.Same(Good, Transfer(ViewEnum.Offline, ViewEnum.Online).Status);
            Transfer(ViewEnum.Online, ViewEnum.Offline);
            Transfer(ViewEnum.Template, ViewEnum.Historic);

            // Offline to Online asks for the Download workspace, Online to Offline for Upload, and
            // Template to Historic for TransferConfigWorkspace.
            Assert.Equal(new[] { WorkspaceId.Download, WorkspaceId.Upload, WorkspaceId.TransferConfigWorkspace }, operators.Select(o => o.Item1).ToArray());
            Assert.IsType<DeviceOfflineView>(operators[0].Item2);
            Assert.IsType<DeviceOnlineView>(operators[0].Item3);
            Assert.IsType<TemplatesCurrentView>(operators[2].Item2);
            Assert.IsType<HistoryView>(operators[2].Item3);
            // Each of the three operators is disposed exactly once after its transfer.
            Assert.Equal(3, Count("operator.Dispose"));
        }
    }
}
