using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.BuiltinSupport;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.EddWrapperSupport;
using Velledex.CCS.Configuration.EddWrapperSupport.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Blocks;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Parameter;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace EddService.Tests
{
    /// <summary>
    /// 117's EddService built with the resolvers and factories 114's ConfigurationFactory creates, and
    /// started on the EDD engine stand-in the way it starts it (114 isn't in the build yet, so this does
    /// its part). What only 114 has (command transaction factory, default-value rule, builtin factory),
    /// the workspace director and the action handler are small doubles that answer as the host would;
    /// the call-context manager and the builtins are 137's.
    /// </summary>
    internal sealed class Engine : IDisposable
    {
        public readonly ILogger Logger = Stub.Of<ILogger>(c => c.MethodName == "ShouldLog" ? (object)false : null);
        public readonly CallContextManager CallContexts;
        public readonly Velledex.CCS.Configuration.EddWrapperSupport.EddService Service;
        private readonly IWorkspace _workspace = Stub.Of<IWorkspace>(c => c.MethodName == "get_WorkspaceHandle" ? new WorkspaceHandle(1, WorkspaceId.Device) : null);

        /// <summary>Variable values the workspace holds, by item id.</summary>
        public readonly ConcurrentDictionary<uint, object> Values = new ConcurrentDictionary<uint, object>();
        /// <summary>The item ids whose values were asked of the workspace.</summary>
        public readonly ConcurrentBag<uint> Asked = new ConcurrentBag<uint>();

        /// <summary>Whether the host answers a method's prompts (else it leaves them open).</summary>
        public volatile bool Answer = true;
        public readonly ManualResetEventSlim Prompted = new ManualResetEventSlim();
        public readonly ManualResetEventSlim Completed = new ManualResetEventSlim();
        public uint SentCommand;
        public readonly IActionHandler ActionHandler;
        private readonly IOnlineDataSource _dataSource;
        private readonly IWorkspaceDirector _director;

        public Engine()
        {
            CallContexts = new CallContextManager(Logger);
            Context = CallContexts.CreateCallContext(_workspace, NewContext(), "test");
            Service = NewService(Logger, CallContexts);
            ActionHandler = Stub.Of<IActionHandler>(OnAction);
            _dataSource = Stub.Of<IOnlineDataSource>(c =>
            {
                if (c.MethodName != "SendCommandBuiltin") return null;
                SentCommand = (uint)c.Args[1];
                return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
            });
            var view = Stub.Of<IView>(c => c.MethodName == "get_SystemId" ? new SystemId("hart-1") : null);
            _director = Stub.Of<IWorkspaceDirector>(c =>
            {
                switch (c.MethodName)
                {
                    case "get_CallContextManager": return CallContexts;
                    case "get_View": return view;
                    case "BeginGetUnscaledValue":
                        var id = ((GetValueSpecifier)c.Args[0]).DdItemReferenceIdentifier is IDdAttributeAccessIdentifier a ? a.AttributeAccessKey.KeyElements.Last().ItemId : 0;
                        Asked.Add(id);
                        return new Done(Values.TryGetValue(id, out var v)
                            ? new Value(v, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality())
                            : new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(QualityEnum.ShuttingDown)));
                    case "EndGetUnscaledValue": return ((Done)c.Args[0]).AsyncState;
                    default: return null;
                }
            });
        }

        public CallHandleContext Context { get; }

        public CallHandleContext NewCallContext() => CallContexts.CreateCallContext(_workspace, NewContext(), "method");

        public void CreateHart() => Create(Description("hart_device.desc"), CommProtocolEnum.HART);

        /// <summary>EddService.Create as 114's ConfigurationFactory calls it.</summary>
        public void Create(string path, CommProtocolEnum protocol) =>
            Service.Create(path, "<config/>", _director, ActionHandler, _dataSource, Logger, new Builtins(ActionHandler, _dataSource), protocol);

        public void Dispose() => Service.Dispose();

        public static string Description(string name)
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                var p = Path.Combine(d.FullName, "stubs", "native", "EddWrapperXP", name);
                if (File.Exists(p)) return p;
            }
            throw new FileNotFoundException(name);
        }

        private static Velledex.CCS.Common.Contexts.CallContext NewContext() =>
            new Velledex.CCS.Common.Contexts.CallContext(Stub.Of<Velledex.CCS.Common.Contexts.IUserContext>(c => true), "en", 0, new List<string>());

        /// <summary>The host's side of a method: answers its prompts (or leaves them open) and notes its end.</summary>
        private object OnAction(IMethodCallMessage c)
        {
            switch (c.MethodName)
            {
                case "AcknowledgementRequest":
                case "ParameterInputRequest":
                    Prompted.Set();
                    if (Answer) ((IUIBuiltinCallback)c.Args.Last()).UserResponse(false, null);
                    return null;
                case "ActionComplete":
                    Completed.Set();
                    return null;
                default:
                    return null;
            }
        }

        private static Velledex.CCS.Configuration.EddWrapperSupport.EddService NewService(ILogger logger, ICallContextManager callContextManager)
        {
            var requestDefinitionEnumerableResolver = new RequestDefinitionEnumerableResolver();
            var parameterTypeResolver = new ParameterTypeResolver();
            var commandDataItemResolver = new CommandDataItemResolver(parameterTypeResolver, requestDefinitionEnumerableResolver);
            var attributeValueResolverLocator = new AttributeValueResolverLocator(new List<IAttributeValueResolver>
            {
                new AxisScalingValueResolver(), new ChartTypeValueResolver(), new ClassValueResolver(), new HandlingValueResolver(),
                new HeightAndWidthValueResolver(), new LineTypeValueResolver(), new MenuStyleValueResolver(),
                new NonEnumerableAttributeValueResolver(), new OrientationValueResolver(), new TimeScaleAttributeValueResolver(),
                new VariableTypeValueResolver(), new WaveFormTypeValueResolver(),
            });
            var featureValueResolverLocator = new FeatureValueResolverLocator(new List<IFeatureValueResolver>
            {
                new BitEnumOutputFeatureValueResolver(), new BitStatusClassFeatureValueResolver(),
                new FunctionalClassFeatureValueResolver(), new SimpleFeatureValueResolver(),
            });
            var attributeNameResolver = new AttributeNameResolver(logger);
            var itemTypeResolver = new EddWrapperItemTypeResolver();
            return new Velledex.CCS.Configuration.EddWrapperSupport.EddService(
                new ItemSpecResolver(itemTypeResolver, attributeNameResolver),
                itemTypeResolver,
                attributeNameResolver,
                new WrapperInfoResolver(),
                attributeValueResolverLocator,
                logger,
                new WrapperFactory(),
                new FeatureTypeResolver(),
                requestDefinitionEnumerableResolver,
                commandDataItemResolver,
                // 114's CommandTransactionFactory
                Stub.Of<ICommandTransactionFactory>(c => c.MethodName == "CreateCommandTransaction"
                    ? new CommandTransaction((uint)c.Args[0], (uint)c.Args[1], (IEnumerable<CommandDataItem>)c.Args[2], (IEnumerable<CommandDataItem>)c.Args[3])
                    : null),
                new EddServiceWrapperReferenceFactory(),
                featureValueResolverLocator,
                // 114's rule for the device view: defaults don't go to the engine
                Stub.Of<IDefaultValueRule>(c => false),
                new EddServiceWrapperBlockReferenceFactory(),
                new EddServiceWrapperBlockReferenceListFactory(),
                new BlockHandleResolver(),
                new ParameterObjectValueConverter(new HartProtocol(7), logger),
                new DdHeaderResolver(),
                callContextManager);
        }

        /// <summary>114's BuiltinFactory for the builtins the stand-in's method calls: 137's.</summary>
        private sealed class Builtins : IBuiltinFactory
        {
            private readonly IActionHandler _actionHandler;
            private readonly IDataSource _dataSource;
            public Builtins(IActionHandler actionHandler, IDataSource dataSource) { _actionHandler = actionHandler; _dataSource = dataSource; }

            public IBuiltinSupport GetBuiltin(ConfigurationBuiltinTypeEnums type)
            {
                switch (type)
                {
                    case ConfigurationBuiltinTypeEnums.Configuration_AcknowledgementRequest_Builtin: return new AcknowledgementRequestBuiltin(_actionHandler);
                    case ConfigurationBuiltinTypeEnums.Configuration_ParameterInputRequest_Builtin: return new ParameterInputRequestBuiltin(_actionHandler);
                    case ConfigurationBuiltinTypeEnums.Configuration_SendCommand_Builtin: return new SendCommandBuiltin(_actionHandler, _dataSource);
                    default: throw new KeyNotFoundException(type.ToString());
                }
            }
        }

        private sealed class Done : IAsyncResult
        {
            public Done(object state) { AsyncState = state; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => new ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }
    }

    /// <summary>An interface double answering every call through one function.</summary>
    internal class Stub : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> _answer;
        private Stub(Type t, Func<IMethodCallMessage, object> answer) : base(t) { _answer = answer; }

        public static T Of<T>(Func<IMethodCallMessage, object> answer) => (T)new Stub(typeof(T), answer).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var ret = _answer(call);
            var rt = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            if (ret == null && rt.IsValueType && rt != typeof(void)) ret = Activator.CreateInstance(rt);
            return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
        }
    }
}
