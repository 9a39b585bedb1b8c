/*
 * Turns command-line words into client calls on one device and returns an exit code. Run checks
 * the word and argument count, builds a DeviceSpecifier from the device id and one fresh
 * ModelContext, and dispatches. The list, read and scan commands use an online view only. The
 * write and method commands also take the device lock through IAccessControl and release it in a
 * finally block on every path. Failures are written with their nested statuses and give 1, and
 * usage errors give 2. Client callbacks hand a method's end state and scan progress to the waiting
 * command through BlockingCollections.
 */
extern alias ClientImplementation;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace DeviceHost
{
    /// <summary>
    /// The client jobs DeviceHost runs from its command line, each on one device of the settings through the client's
    /// model factory: list (the device's parameters, a block's as block/parameter, and methods), read (a parameter's value from the device), write
    /// (a value written under lock in edit mode and committed), method (a device method, its prompts answered from the
    /// input) and scan. Each writes its result to the output and returns the program's exit code (0 on success).
    /// </summary>
    public class HostCommands
    {
        /// <summary>The command words, in the order of the usage text.</summary>
        private static readonly string[] Names = { "list", "read", "write", "method", "scan" };

        /// <summary>
        /// This is how long Method blocks on callback.Ended after InvokeAction succeeds. When the
        /// time runs out, the method is reported as not ended, 1 is returned, and the lock is still
        /// released.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromMinutes(2);
        private readonly DeviceStack _stack;
        private readonly TextReader _input;
        private readonly TextWriter _output;

        /// <summary>
        /// Prompts and results go to the given reader and writer rather than straight to the
        /// console, so both can be redirected. Every command creates its models through
        /// _stack.Client.ModelFactory.
        /// </summary>
        public HostCommands(DeviceStack stack, TextReader input, TextWriter output)
        {
            _stack = stack;
            _input = input;
            _output = output;
        }

        /// <summary>Runs a command: its word, the device id, then its arguments.</summary>
        public int Run(string[] command)
        {
            // Names.Contains compares with ordinal string equality, so "List" is refused like any
            // unknown word. The check needs at least the word and a device id.
            if (command.Length < 2 || !Names.Contains(command[0]))
            {
                _output.WriteLine("usage: DeviceHost [settings file] list|scan <device> | read <device> <[block/]parameter> | write <device> <[block/]parameter> <value> | method <device> <method>");
                return 2;
            }
            // This single context is passed to every factory call the command makes, including the
            // read-back after a write.
            var context = new ModelContext();
            var device = new DeviceSpecifier(new SystemId(command[1]));
            try
            {
                switch (command[0])
                {
                    case "list":
                        return List(_stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context));
                    case "read":
                        // A wrong argument count calls Run again with an empty array. That array
                        // fails the length check, so the usage text is printed and 2 is returned.
                        return command.Length == 3 ? Read(_stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context), command[2]) : Run(new string[0]);
                    case "write":
                        return command.Length == 4 ? Write(device, context, command[2], command[3]) : Run(new string[0]);
                    case "method":
                        return command.Length == 3 ? Method(device, context, command[2]) : Run(new string[0]);
                    default:
                        return Scan(_stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context));
                }
            }
            catch (ClientImplementation::ModelCreationException)
            {
                // Only the client implementation's ModelCreationException, reached through the
                // extern alias, is turned into a refusal with exit code 1. Any other exception
                // leaves Run.
                _output.WriteLine("{0}: refused, the client has no online view of it (not a device of the settings, or one without a Description)", command[1]);
                return 1;
            }
        }

        /// <summary>
        /// Writes the view's own parameters first, then each block's parameters, then the methods.
        /// Entries whose own status failed are skipped without a message. Only a failed parameter
        /// query for the whole view makes the command fail. Failed block or action queries just
        /// print no lines, and 0 is still returned.
        /// </summary>
        private int List(IOnlineDeviceView view)
        {
            var parameters = view.GetAllParameters();
            if (!parameters.Status.IsSuccessful)
            {
                return Failed("parameters", parameters.Status);
            }
            foreach (var parameter in parameters.ItemsList.Where(p => p.Status.IsSuccessful))
            {
                _output.WriteLine("parameter {0}", parameter.Data.BrowseName);
            }
            // a block's parameters (an FF device's), named block/parameter: the view's parameter set carries no block
            foreach (var block in Blocks(view))
            {
                var blockParameters = block.GetAllParameters();
                foreach (var parameter in blockParameters.Status.IsSuccessful ? blockParameters.ItemsList.Where(p => p.Status.IsSuccessful) : Enumerable.Empty<SingleResult<IParameter>>())
                {
                    _output.WriteLine("parameter {0}/{1}", block.BrowseName, parameter.Data.BrowseName);
                }
            }
            var actions = view.GetAllActions();
            if (actions.Status.IsSuccessful)
            {
                foreach (var action in actions.ItemsList.Where(a => a.Status.IsSuccessful))
                {
                    _output.WriteLine("method {0}", action.Data.BrowseName);
                }
            }
            return 0;
        }

        /// <summary>
        /// TryRead has already written the reason when it fails, so this only maps the result to 1
        /// or prints "name = value" through Text.
        /// </summary>
        private int Read(IView view, string name)
        {
            if (!TryRead(view, name, out var data))
            {
                return 1;
            }
            _output.WriteLine("{0} = {1}", name, Text(data));
            return 0;
        }

        /// <summary>
        /// Reads the parameter's value; false, with the failure written, when the read fails or its quality is failing
        /// (the engine then gives a default in place of the device's value).
        /// </summary>
        private bool TryRead(IView view, string name, out object data)
        {
            var parameter = Parameter(view, name);
            var value = parameter.Status.IsSuccessful ? parameter.Data.GetValue(0) : null;
            // The payload may be wrapped in a Value, whose Data is used, or be a plain object,
            // which is used as it is. For example, a Value holding 3.5f gives 3.5f. data is
            // assigned before the status checks, so it may be set even when false is returned.
            data = (value?.Data as Value)?.Data ?? value?.Data;
            var quality = (value?.Data as Value)?.Quality;
            // value is null when the parameter lookup failed or returned no parameter. In that
            // case the lookup's status is reported; otherwise the read's own status is reported.
            if (value == null || !value.Status.IsSuccessful)
            {
                Failed(name, value == null ? parameter.Status : value.Status);
                return false;
            }
            // A quality exists only when the payload was a Value. The read is refused when the
            // quality is not usable, or when its AdditionalInformation is a failed Status even
            // though IsUsable is true, because && binds tighter than ||.
            if (quality != null && (!quality.IsUsable || quality.AdditionalInformation is Status failed && !failed.IsSuccessful))
            {
                _output.WriteLine("{0}: failed (quality {1} {2}: no value from the device)", name, quality.Quality, Describe(quality.AdditionalInformation as Status));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The steps run in this order: read the current value to learn its type, convert the text,
        /// take the lock, enter edit mode, set the value through an edit view, commit, release the
        /// lock, then read back through a new online view. The read-back decides the exit code, so
        /// a committed write whose read-back fails still returns 1.
        /// </summary>
        private int Write(DeviceSpecifier device, ModelContext context, string name, string text)
        {
            // the text takes the type of the parameter's present value
            if (!TryRead(_stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context), name, out var data))
            {
                return 1;
            }
            object typed;
            try
            {
                // The conversion uses the invariant culture. For a float parameter, "2.5" gives
                // 2.5f and "2,5" throws FormatException. A byte[] current value cannot be made
                // from text (InvalidCastException), so octet strings are refused here.
                typed = Convert.ChangeType(text, data.GetType(), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                _output.WriteLine("{0}: refused, \"{1}\" is no {2} ({3})", name, text, data.GetType().Name, e.Message);
                return 1;
            }
            var access = _stack.Client.ModelFactory.Create<IAccessControl, DeviceSpecifier>(device, context);
            // Every return after this point, including failures to enter edit mode or to commit,
            // passes through the finally block that calls ExitLock.
            var locked = access.InitLock();
            if (!locked.Status.IsSuccessful)
            {
                return Failed("lock", locked.Status);
            }
            try
            {
                var enter = access.EnterEditMode();
                if (!enter.Status.IsSuccessful)
                {
                    return Failed("edit mode", enter.Status);
                }
                var parameter = Parameter(_stack.Client.ModelFactory.Create<IOnlineDeviceEditView, DeviceSpecifier>(device, context), name);
                var set = parameter.Status.IsSuccessful ? parameter.Data.SetValue(typed) : null;
                if (set == null || !set.Status.IsSuccessful)
                {
                    // A failed set leaves edit mode through AbortEditMode before reporting, and
                    // the lock is then released by the finally block.
                    access.AbortEditMode();
                    return Failed(name, set == null ? parameter.Status : set.Status);
                }
                // The value set in edit mode is committed here. A failed commit is returned as a
                // failure without an AbortEditMode call.
                var exit = access.ExitEditMode("commit");
                if (!exit.Status.IsSuccessful)
                {
                    return Failed("commit", exit.Status);
                }
            }
            finally
            {
                access.ExitLock();
            }
            // A fresh online view is created here, so the value printed after the commit is read
            // from the device again rather than taken from the edit view.
            return Read(_stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context), name);
        }

        /// <summary>Runs the method with the device locked, so that the values its prompts ask for can be set.</summary>
        private int Method(DeviceSpecifier device, ModelContext context, string name)
        {
            var view = _stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(device, context);
            var actions = view.GetAllActions();
            // The method is first looked up by exact BrowseName in the full action list. When that
            // list fails or has no match, view.GetAction(name) is tried, and its status decides
            // whether the command fails.
            var action = actions.Status.IsSuccessful ? actions.ItemsList.Where(a => a.Status.IsSuccessful).Select(a => a.Data).FirstOrDefault(a => a.BrowseName == name) : null;
            if (action == null)
            {
                var single = view.GetAction(name);
                if (!single.Status.IsSuccessful)
                {
                    return Failed(name, single.Status);
                }
                action = single.Data;
            }
            var access = _stack.Client.ModelFactory.Create<IAccessControl, DeviceSpecifier>(device, context);
            var locked = access.InitLock();
            if (!locked.Status.IsSuccessful)
            {
                return Failed("lock", locked.Status);
            }
            try
            {
                var callback = new ConsoleActionCallback(_input, _output);
                // Success here is not the method's end. The prompts then arrive at the callback,
                // and the code waits on callback.Ended for the final state that UpdateState adds.
                var invoked = action.InvokeAction(callback, name);
                if (!invoked.Status.IsSuccessful)
                {
                    return Failed(name, invoked.Status);
                }
                // TryTake blocks for up to two minutes and takes the first end state queued. Any
                // later states are left unread.
                if (!callback.Ended.TryTake(out var end, Wait))
                {
                    _output.WriteLine("{0}: did not end", name);
                    return 1;
                }
                // written as words: ActionStateEnum's other spellings make its ToString print any of them
                _output.WriteLine("{0}: {1}", name, end == ActionStateEnum.Completed ? "completed" : "aborted");
                // Only Completed gives exit code 0; Aborted gives 1.
                return end == ActionStateEnum.Completed ? 0 : 1;
            }
            finally
            {
                access.ExitLock();
            }
        }

        /// <summary>
        /// Works only when the view also implements IScannable. Progress is subscribed before
        /// ScanDevice and unsubscribed after it, but only when the subscription succeeded. A failed
        /// subscription still lets the scan run; it then prints no progress lines.
        /// </summary>
        private int Scan(IOnlineDeviceView view)
        {
            var scannable = view as IScannable;
            if (scannable == null)
            {
                _output.WriteLine("scan: the view cannot be scanned");
                return 1;
            }
            var progress = new ScanProgress();
            var subscription = scannable.SubscribeToScanDeviceProgress(progress, null);
            var scan = scannable.ScanDevice();
            if (subscription.Status.IsSuccessful)
            {
                scannable.UnsubscribeToScanDeviceProgress(subscription.Data);
            }
            if (!scan.Status.IsSuccessful)
            {
                return Failed("scan", scan.Status);
            }
            // ScanDevice returns when the scan has ended; the progress published meanwhile is written after it
            while (progress.Published.TryTake(out var published))
            {
                var data = published.ScanDeviceProgressResult?.Data;
                if (data != null)
                {
                    _output.WriteLine("scan: {0} of {1} parameters", data.ScannedParametersCount, data.ScannableParametersCount);
                }
            }
            // The scan result is printed through its ToString.
            _output.WriteLine("scan: {0}", scan.Data);
            return 0;
        }

        /// <summary>A parameter of the view's parameter set, or of a block's parameter set when named as block/parameter.</summary>
        private static SingleResult<IParameter> Parameter(IView view, string name)
        {
            // Only the first slash splits the name. For example, "B1/P" asks block B1 for "P", and
            // "A/B/C" asks block A for "B/C". When there is no slash, or no block has that name,
            // the whole name is looked up on the view. A found block's failed result is returned
            // as it is, with no fallback to the view.
            var slash = name.IndexOf('/');
            var block = slash < 0 ? null : Blocks(view).FirstOrDefault(b => b.BrowseName == name.Substring(0, slash));
            return block?.GetParameter(name.Substring(slash + 1)) ?? view.GetParameter(name);
        }

        private static IEnumerable<IBlock> Blocks(IView view)
        {
            var blocks = view.GetBlocks();
            // A failed block query yields no blocks rather than an error, so List prints no block
            // lines and Parameter falls back to the view.
            return blocks.Status.IsSuccessful ? blocks.ItemsList.Where(b => b.Status.IsSuccessful).Select(b => b.Data) : Enumerable.Empty<IBlock>();
        }

        /// <summary>
        /// Returns 1 so that callers can return the result directly as the exit code.
        /// </summary>
        private int Failed(string what, Status status)
        {
            _output.WriteLine("{0}: failed ({1})", what, Describe(status));
            return 1;
        }

        /// <summary>A status with its inner statuses.</summary>
        private static string Describe(Status status) => status == null ? "" : status.StatusData +
            (status.InnerStatuses == null || !status.InnerStatuses.Any() ? "" : " [" + string.Join(", ", status.InnerStatuses.Select(Describe)) + "]");

        /// <summary>A value as text, an octet string in hex.</summary>
        private static string Text(object value)
        {
            // A byte array becomes upper-case hex with no separators; for example, {0x01, 0xAB}
            // gives "01AB". Anything else is converted with the invariant culture and has its
            // trailing whitespace trimmed, so a padded string loses its padding. A null value
            // gives an empty string.
            var data = (value as Value)?.Data ?? value;
            return data is byte[] octets ? string.Concat(octets.Select(o => o.ToString("X2"))) : Convert.ToString(data, CultureInfo.InvariantCulture)?.TrimEnd();
        }

        /// <summary>
        /// The client calls Publish while ScanDevice runs. Publish only adds to a thread-safe
        /// queue, which Scan drains after the scan returns. The end of a subscription is ignored.
        /// </summary>
        private sealed class ScanProgress : IPublishing<PublishScanDeviceProgressResult, SubscribeToModelGoneResult>
        {
            public readonly BlockingCollection<PublishScanDeviceProgressResult> Published = new BlockingCollection<PublishScanDeviceProgressResult>();

            public void Publish(PublishScanDeviceProgressResult publishResult) => Published.Add(publishResult);

            public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
            {
            }
        }

        /// <summary>Answers a method's prompts from the input: each prompt written, its answer read as one line.</summary>
        private sealed class ConsoleActionCallback : IActionRequestCallback
        {
            private readonly TextReader _input;
            private readonly TextWriter _output;

            public ConsoleActionCallback(TextReader input, TextWriter output)
            {
                _input = input;
                _output = output;
            }

            /// <summary>The state the method ended in (Completed or Aborted).</summary>
            public BlockingCollection<ActionStateEnum> Ended { get; } = new BlockingCollection<ActionStateEnum>();

            public void UpdateState(UpdateStateSpecifer specifier)
            {
                // Only the two end states are queued; intermediate states are dropped.
                if (specifier.ActionState == ActionStateEnum.Completed || specifier.ActionState == ActionStateEnum.Aborted)
                {
                    Ended.Add(specifier.ActionState);
                }
            }

            public void InfoRequest(InfoRequestSpecifier specifier) => _output.WriteLine(specifier.Prompt);

            public void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
            {
                // Any line, or the end of the input, counts as the acknowledgement. The answer
                // carries AbortTypeEnum.None, and its completion callback does nothing.
                _output.WriteLine(specifier.Prompt + " [Enter]");
                _input.ReadLine();
                specifier.SimpleActionResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.None), _ => { }, null);
            }

            public void DelayRequest(DelayRequestSpecifier specifier)
            {
                _output.WriteLine(specifier.Prompt);
                // The delay is answered at once without aborting; no waiting happens on this side.
                specifier.SimpleActionResponseCallback.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.None), _ => { }, null);
            }

            public void SelectionRequest(SelectionRequestSpecifier specifier)
            {
                _output.WriteLine(specifier.Prompt);
                foreach (var item in specifier.Selections)
                {
                    _output.WriteLine("  {0}: {1}", item.Index, item.Item);
                }
                // A line that parses as a uint is sent as the index even if no listed selection
                // has that index. Empty or non-numeric input, or the end of the input, falls back
                // to the first listed index, or to 0 when the list is empty. For example, with
                // choices 3 and 5 and the input "x", 3 is sent.
                var index = uint.TryParse(_input.ReadLine(), out var chosen) ? chosen : specifier.Selections.Select(s => s.Index).FirstOrDefault();
                specifier.SelectionResponseCallback.BeginRespondAction(new SelectionResponse(AbortTypeEnum.None, index), _ => { }, null);
            }

            /// <summary>An empty line keeps the parameter's value; other text is set as its value, in the value's type.</summary>
            public void InputParameterRequest(InputParameterRequestSpecifier specifier)
            {
                _output.WriteLine(specifier.Prompt);
                // The end of the input (null) is treated as an empty line, which keeps the value.
                var text = _input.ReadLine() ?? "";
                var code = ParameterInputActionResponseCode.Success;
                if (text.Length > 0)
                {
                    // As in Write, the text takes the type of the current value. When the current
                    // read fails or holds null, the raw string is set instead.
                    var current = specifier.Parameter.GetValue(0);
                    var data = current.Status.IsSuccessful ? (current.Data as Value)?.Data ?? current.Data : null;
                    var set = specifier.Parameter.SetValue(data == null ? text : Convert.ChangeType(text, data.GetType(), CultureInfo.InvariantCulture));
                    if (!set.Status.IsSuccessful)
                    {
                        _output.WriteLine("value refused ({0})", Describe(set.Status));
                        // A value the parameter refuses is answered as UserAborted. An empty line
                        // or an accepted value is answered as Success.
                        code = ParameterInputActionResponseCode.UserAborted;
                    }
                }
                specifier.ParameterInputActionResponseCallback.BeginRespondAction(new ParameterInputActionResponse(code), _ => { }, null);
            }

            public void InputLocalRequest(InputLocalRequestSpecifier specifier)
            {
                _output.WriteLine(specifier.Prompt);
                // At the end of the input, an empty string is sent as the answer.
                specifier.InputLocalResponseCallback.BeginRespondAction(new InputLocalResponse(AbortTypeEnum.None, _input.ReadLine() ?? ""), _ => { }, null);
            }

            public void UidRequest(UidRequestSpecifier specifier) => _output.WriteLine("(a screen the console does not show)");
        }
    }
}
