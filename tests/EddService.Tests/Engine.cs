using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using HostRigs;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.BuiltinSupport;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace EddService.Tests
{
    /// <summary>
    /// 117's EddService for DeviceHost's HART device PT-301 (or another device of its settings) as 114's
    /// ConfigurationFactory builds and starts it (HostDevice: DeviceHost's host services, 114's factories). The workspace
    /// director, the action handler and the data source are small doubles that answer as the configuration would; the
    /// builtins the stand-in's method calls are 137's (114's BuiltinFactory is internal to 114); the call-context manager
    /// is 137's.
    /// </summary>
    internal sealed class Engine : IDisposable
    {
        private readonly HostDevice _host;
        private readonly WorkspaceDouble _workspace;

        /// <summary>Whether the host answers a method's prompts (else it leaves them open).</summary>
        public volatile bool Answer = true;
        public readonly ManualResetEventSlim Prompted = new ManualResetEventSlim();
        public readonly ManualResetEventSlim Completed = new ManualResetEventSlim();
        public uint SentCommand;
        public readonly IActionHandler ActionHandler;
        private readonly IOnlineDataSource _dataSource;

        public Engine(string device = "PT-301")
        {
            _host = new HostDevice(device);
            _workspace = new WorkspaceDouble(_host.CallContexts, _host.Device, QualityEnum.ShuttingDown);
            Context = CallContexts.CreateCallContext(_workspace.Workspace, HostDevice.NewContext("test"), "test");
            ActionHandler = Stub.Of<IActionHandler>(OnAction);
            _dataSource = Stub.Of<IOnlineDataSource>(c =>
            {
                if (c.MethodName != "SendCommandBuiltin") return null;
                SentCommand = (uint)c.Args[1];
                return ConfigurationBuiltinArgumentReturnValues.BUILTIN_NO_ERR;
            });
        }

        /// <summary>Variable values the workspace holds, by item id.</summary>
        public ConcurrentDictionary<uint, object> Values => _workspace.Values;

        /// <summary>The item ids whose values were asked of the workspace.</summary>
        public ConcurrentBag<uint> Asked => _workspace.Asked;

        public CallContextManager CallContexts => _host.CallContexts;

        public Velledex.CCS.Configuration.EddWrapperSupport.EddService Service => _host.Service;

        public CallHandleContext Context { get; }

        public CallHandleContext NewCallContext() => CallContexts.CreateCallContext(_workspace.Workspace, HostDevice.NewContext("method"), "method");

        /// <summary>EddService.Create as 114's ConfigurationFactory calls it, on the device's description or the one given.</summary>
        public void Create(CommProtocolEnum protocol = CommProtocolEnum.HART, string description = null) =>
            _host.Create(_workspace.Director, ActionHandler, _dataSource, new Builtins(ActionHandler, _dataSource), protocol, description);

        public void Dispose() => _host.Dispose();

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

        /// <summary>The builtins of 114's BuiltinFactory that the stand-in's method calls: 137's.</summary>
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
    }
}
