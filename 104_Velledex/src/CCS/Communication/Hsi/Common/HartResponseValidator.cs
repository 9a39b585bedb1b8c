/*
 * Checks a HART reply held in a HartHostSpecifier against the request that produced it, and turns
 * the result into an HsiRequestCompletion. EvaluateResponse is the only public entry point. It
 * runs four checks in a fixed order: device id, checksum, command, then frame. Each check finds
 * the first non-preamble byte through the wrapper's ArrayFindIndex. Next, the reply's status byte
 * is decoded into HartCompletionState on the specifier, and that state is mapped to the return
 * value. The specifier is the shared state: the checks read both message arrays, and the status
 * step overwrites its completion state.
 */
namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;
    using System.Linq;
    using Velledex.CCS.Common.DotNet.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;

    /// <summary>
    ///     Hart Response validator
    /// </summary>
    public class HartResponseValidator : IHartResponseValidator, IResponseValidator
    {
        /// <summary>
        ///     Dotnet wrapper reference
        /// </summary>
        private readonly IDotNetWrapper m_dotNetWrapper;

        /// <summary>
        ///     Logger refrence.
        /// </summary>
        private readonly ILogger m_logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="HartResponseValidator" /> class.
        /// </summary>
        /// <param name="dotNetWrapper">The dot net wrapper.</param>
        /// <param name="logger">The logger.</param>
        public HartResponseValidator (IDotNetWrapper dotNetWrapper, ILogger logger)
        {
            // Both dependencies are stored without null checks. The wrapper supplies
            // ArrayFindIndex for every preamble search, and the logger is used only when a command
            // mismatch is reported.
            this.m_dotNetWrapper = dotNetWrapper;
            this.m_logger = logger;
        }

        /// <summary>
        ///     Evaluates the response.
        /// </summary>
        /// <param name="hostSpecifier">The host specifier.</param>
        /// <returns>
        ///     HsiRequestCompletion.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">hostSpecifier</exception>
        public HsiRequestCompletion EvaluateResponse (HostSpecifierBase hostSpecifier)
        {
            // Only a null argument is rejected here. A specifier of another type passes this check
            // and is turned into null by the cast below.
            if (hostSpecifier == null)
            {
                throw new ArgumentNullException("hostSpecifier");
            }

            // The "as" cast yields null for any specifier that is not a HartHostSpecifier, so such
            // input ends in the ArgumentNullException of the internal method rather than an
            // invalid cast.
            return this.InternalEvaluateHsiResponse(hostSpecifier as HartHostSpecifier);
        }

        /// <summary>
        ///     Internals the evaluate hsi response.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <returns>
        ///     Validate Hart response.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier</exception>
        private HsiRequestCompletion InternalEvaluateHsiResponse (HartHostSpecifier hartHostSpecifier)
        {
            HsiRequestCompletion hartRequestCompletionState;

            if (hartHostSpecifier == null)
            {
                throw new ArgumentNullException("hartHostSpecifier");
            }

            // A request that never ran, or one with no reply bytes, is reported as Cancelled
            // without any validation, so none of the checks below ever sees a null reply.
            if (hartHostSpecifier.HartCompletionState == HartCompletion.NotExecuted || hartHostSpecifier.HartMessageFromDevice == null)
            {
                return HsiRequestCompletion.Cancelled;
            }

            // ValidateHart runs first and throws "Hart Message is empty" for a zero-length reply.
            // This keeps ValidateCheckSum from reading the last byte of an empty array.
            this.ValidateHart(hartHostSpecifier);
            this.ValidateCheckSum(hartHostSpecifier);
            // Unlike the checks around it, a command mismatch does not stop evaluation: it is only
            // logged, and the status byte still decides the result.
            this.ValidateCommand(hartHostSpecifier);
            this.ValidateFrame(hartHostSpecifier);
            // This step must come last because it overwrites HartCompletionState from the reply's
            // status byte, and the switch below reads that new value rather than the state set
            // before validation.
            this.ProcessHartCommunicationStatus(hartHostSpecifier);

            // The three states that mean the device accepted the command map to Completed.
            switch (hartHostSpecifier.HartCompletionState)
            {
                case HartCompletion.OperationCompleted:
                case HartCompletion.EndBlock:
                case HartCompletion.Continue:
                    hartRequestCompletionState = HsiRequestCompletion.Completed;
                    break;

                // A reply still carrying data to be transferred is reported as Cancelled rather
                // than Completed.
                case HartCompletion.DataToBeTransfered:
                    hartRequestCompletionState = HsiRequestCompletion.Cancelled;
                    break;

                case HartCompletion.Communicaation_Error:
                    hartRequestCompletionState = HsiRequestCompletion.Error;
                    break;

                // Everything else ends here as Failed, including DataOverRun from status 0x24 and
                // DeviceMalfunction from an unknown reply delimiter.
                default:
                    hartRequestCompletionState = HsiRequestCompletion.Failed;
                    break;
            }

            return hartRequestCompletionState;
        }

        /// <summary>
        ///     This method will check that the frame type of the response matches the frame type of the request.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier</exception>
        /// <exception cref="StatusException">Hart Message is empty</exception>
        /// <exception cref="StatusException">
        ///     Frame mismatch - MessageToDevice - Long Frame but received [{0}], expected [{1}]
        /// </exception>
        /// <exception cref="StatusException">
        ///     Frame mismatch - MessageToDevice - Short Frame but received [{0}], expected [{1}]
        /// </exception>
        private void ValidateFrame(HartHostSpecifier hartHostSpecifier)
        {
            int to;
            int from;

            if (hartHostSpecifier == null)
            {
                throw new ArgumentNullException("hartHostSpecifier");
            }

            // The same empty-reply guard appears in each check, so each one still rejects empty
            // input when called on its own.
            if (hartHostSpecifier.HartMessageFromDevice.Length == 0)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), "Hart Message is empty");
            }

            // Both indexes point at the delimiter byte that follows the preambles. The request's
            // delimiter chooses which rule applies, and the reply's delimiter must then match it.
            to = this.m_dotNetWrapper.ArrayFindIndex(hartHostSpecifier.HartMessageToDevice, x => x != HartConstData.Preamble);
            from = this.m_dotNetWrapper.ArrayFindIndex(hartHostSpecifier.HartMessageFromDevice, y => y != HartConstData.Preamble);

            // A long-frame request must be answered with a long-frame reply delimiter. Any other
            // reply delimiter throws, and the message shows the received and expected bytes.
            if (hartHostSpecifier.HartMessageToDevice[to] == HartConstData.LfMasterToSlave)
            {
                if (hartHostSpecifier.HartMessageFromDevice[from] != HartConstData.LfSlaveToMaster)
                {
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), string.Format("Frame mismatch - MessageToDevice - Long Frame but received [{0}], expected [{1}]", hartHostSpecifier.HartMessageFromDevice[from], HartConstData.LfSlaveToMaster));
                }
            }

            // The short-frame rule works the same way. A request delimiter that matches neither
            // constant is not checked at all.
            if (hartHostSpecifier.HartMessageToDevice[to] == HartConstData.SfMasterToSlave)
            {
                if (hartHostSpecifier.HartMessageFromDevice[from] != HartConstData.SfSlaveToMaster)
                {
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), string.Format("Frame mismatch - MessageToDevice - Short Frame but received [{0}], expected [{1}]", hartHostSpecifier.HartMessageFromDevice[from], HartConstData.SfSlaveToMaster));
                }
            }
        }

        /// <summary>
        ///     Compares the command of a long frame request with the command of the response and logs a mismatch.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier</exception>
        /// <exception cref="StatusException">Hart Message is empty</exception>
        private void ValidateCommand(HartHostSpecifier hartHostSpecifier)
        {
            // The command byte is read from the same offset in the request and the reply:
            // delimiter index plus DeviceIdLength plus one. This is the byte right after the
            // device id.
            int start = 0;
            int responseStart = 0;
            byte sentCommand;
            byte receivedCommand;
            LogEntry logEntry;

            if (hartHostSpecifier == null)
            {
                throw new ArgumentNullException("hartHostSpecifier");
            }

            if (hartHostSpecifier.HartMessageFromDevice.Length == 0)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), "Hart Message is empty");
            }

            start = this.m_dotNetWrapper.ArrayFindIndex(hartHostSpecifier.HartMessageToDevice, x => x != HartConstData.Preamble);
            responseStart = this.m_dotNetWrapper.ArrayFindIndex(hartHostSpecifier.HartMessageFromDevice, y => y != HartConstData.Preamble);

            // Only long-frame requests are compared. Short frames return without checking, because
            // the offset below depends on a device id being present.
            if (hartHostSpecifier.HartMessageToDevice[start] != HartConstData.LfMasterToSlave)
            {
                return;
            }

            // Example: if the delimiter sits at index 5 and DeviceIdLength were 5, the id fills
            // indexes 6 to 10 and the command is read from index 11.
            sentCommand = hartHostSpecifier.HartMessageToDevice[start + HartConstData.DeviceIdLength + 1];
            receivedCommand = hartHostSpecifier.HartMessageFromDevice[responseStart + HartConstData.DeviceIdLength + 1];

            if (sentCommand != receivedCommand)
            {
                // The mismatch is logged at Error level with both raw arrays attached as "To" and
                // "From", and validation then goes on.
                logEntry = new LogEntry(string.Format("Hart Command Mismatch Expected [{0}], Actual [{1}]", sentCommand, receivedCommand), new System.Collections.Generic.List<string>() { "General" }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("To", hartHostSpecifier.HartMessageToDevice);
                logEntry.ExtendedProperties.Add("From", hartHostSpecifier.HartMessageFromDevice);
                m_logger.Log(logEntry);
            }
        }

        /// <summary>
        ///     Validates the device identifier of a long frame response.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier</exception>
        /// <exception cref="StatusException">Hart Message is empty</exception>
        /// <exception cref="StatusException">Device Id response mismatch. Sent:&lt;{0}&gt; Received:&lt;{1}&gt;</exception>
        private void ValidateHart(HartHostSpecifier hartHostSpecifier)
        {
            if (hartHostSpecifier == null)
            {
                throw new ArgumentNullException("hartHostSpecifier");
            }

            if (hartHostSpecifier.HartMessageFromDevice.Length == 0)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), "Hart Message is empty");
            }

            // These buffers hold copies of the device id that follows the delimiter in the request
            // and in the reply, so the two ids can be compared byte by byte.
            byte[] sentMessage = new byte[HartConstData.DeviceIdLength];
            byte[] responseMessage = new byte[HartConstData.DeviceIdLength];

            int start = 0;

            // Finds the first byte after the preambles in HartMessageToDevice
            start = m_dotNetWrapper.ArrayFindIndex(
                    hartHostSpecifier.HartMessageToDevice,
                    x => x != HartConstData.Preamble);

            // The device id is only checked when the request is long-frame. Other frame types
            // return here without error.
            if (hartHostSpecifier.HartMessageToDevice[start] != HartConstData.LfMasterToSlave)
            {
                return;
            }

            Array.Copy(hartHostSpecifier.HartMessageToDevice, start + 1, sentMessage, 0, HartConstData.DeviceIdLength);

            // Finds the first byte after the preambles in HartMessageFromDevice
            start = m_dotNetWrapper.ArrayFindIndex(
                        hartHostSpecifier.HartMessageFromDevice,
                        y => y != HartConstData.Preamble);

            // A reply that is not long-frame also returns quietly here. ValidateFrame, which runs
            // later, is what rejects the frame mismatch.
            if (hartHostSpecifier.HartMessageFromDevice[start] != HartConstData.LfSlaveToMaster)
            {
                return;
            }

            Array.Copy(hartHostSpecifier.HartMessageFromDevice, start + 1, responseMessage, 0, HartConstData.DeviceIdLength);

            // OR-ing both first bytes with 0xC0 sets their top two bits, so bits 6 and 7 are left
            // out of the comparison. For example, 0x26 and 0xA6 both become 0xE6 and count as
            // equal.
            if ((sentMessage[0] | 0xC0) != (responseMessage[0] | 0xC0))
            {
                // The error text holds both complete messages as unseparated two-digit hex
                // strings, preambles included.
                string toString = string.Concat(hartHostSpecifier.HartMessageToDevice.Select(a => ToStringElement(a)));
                string fromString = string.Concat(hartHostSpecifier.HartMessageFromDevice.Select(a => ToStringElement(a)));
                string errString = string.Format("Device Id response mismatch. Sent:<{0}> Received:<{1}>", toString, fromString);
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), errString);
            }

            // The remaining id bytes, from index 1 on, must match exactly. The first difference
            // throws, with the same message as the first-byte check.
            for (int index = 1; index < HartConstData.DeviceIdLength; index++)
            {
                if (sentMessage[index] != responseMessage[index])
                {
                    string toString = string.Concat(hartHostSpecifier.HartMessageToDevice.Select(a => ToStringElement(a)));
                    string fromString = string.Concat(hartHostSpecifier.HartMessageFromDevice.Select(a => ToStringElement(a)));
                    string errString = string.Format("Device Id response mismatch. Sent:<{0}> Received:<{1}>", toString, fromString);
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), errString);
                }
            }
        }

        /// <summary>
        ///     Processes the hart communication status.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier</exception>
        private void ProcessHartCommunicationStatus(HartHostSpecifier hartHostSpecifier)
        {
            int start = 0;
            byte status;

            if (hartHostSpecifier == null)
            {
                throw new ArgumentNullException("hartHostSpecifier");
            }

            // A request that was never executed keeps its state, and no status byte is read.
            if (hartHostSpecifier.HartCompletionState == HartCompletion.NotExecuted)
            {
                return;
            }

            start = m_dotNetWrapper.ArrayFindIndex(hartHostSpecifier.HartMessageFromDevice, x => x != HartConstData.Preamble);

            // The status byte's offset depends on the reply's frame type. The long-frame offset
            // skips the delimiter, the device id and two further bytes.
            if (hartHostSpecifier.HartMessageFromDevice[start] == HartConstData.LfSlaveToMaster)
            {
                // Example: with the delimiter at index 5 and DeviceIdLength at 5, the status is
                // read from index 13. That is two places past the command byte that
                // ValidateCommand reads at index 11.
                status = hartHostSpecifier.HartMessageFromDevice[start + HartConstData.DeviceIdLength + 3];
            }
            else if (hartHostSpecifier.HartMessageFromDevice[start] == HartConstData.SfSlaveToMaster)
            {
                // In a short-frame reply, the status is always four bytes after the delimiter.
                status = hartHostSpecifier.HartMessageFromDevice[start + 4];
            }
            else
            {
                // If the reply delimiter is neither slave-to-master form, the reply cannot be
                // decoded. The state becomes DeviceMalfunction, and the caller maps that to
                // Failed.
                hartHostSpecifier.HartCompletionState = HartCompletion.DeviceMalfunction;
                return;
            }

            // Response code 0 (success) and 0x20 to 0x24 are mapped below; any other status byte is
            // treated as a communication error, which the caller maps to HsiRequestCompletion.Error.
            switch (status)
            {
                case 0x00:
                case 0x20:
                    hartHostSpecifier.HartCompletionState = HartCompletion.OperationCompleted;
                    break;

                case 0x21:
                    hartHostSpecifier.HartCompletionState = HartCompletion.EndBlock;
                    break;

                case 0x22:
                    hartHostSpecifier.HartCompletionState = HartCompletion.Continue;
                    break;

                case 0x23:
                    hartHostSpecifier.HartCompletionState = HartCompletion.DataToBeTransfered;
                    break;

                // DataOverRun is recorded as its own state, but the caller has no case for it, so
                // it ends as Failed.
                case 0x24:
                    hartHostSpecifier.HartCompletionState = HartCompletion.DataOverRun;
                    break;

                default:
                    hartHostSpecifier.HartCompletionState = HartCompletion.Communicaation_Error;
                    break;
            }
        }

        /// <summary>
        ///     Validates the checksum.
        /// </summary>
        /// <param name="hartHostSpecifier">The hart host specifier.</param>
        /// <exception cref="System.ArgumentNullException">hartHostSpecifier.HartMessageFromDevice == null</exception>
        /// <exception cref="StatusException">Invalid checksum in received HART message. Received message:&lt;{0}&gt; Expected checksum:&lt;{1}&gt;</exception>
        private void ValidateCheckSum(HartHostSpecifier hartHostSpecifier)
        {
            int i;
            byte check = 0x00;
            int start = 0;
            string fromString;
            string errString;

            // Only the reply array is checked. A null specifier would fail on this line's property
            // access instead.
            if (hartHostSpecifier.HartMessageFromDevice == null)
            {
                throw new ArgumentNullException("hartHostSpecifier", "hartHostSpecifier.HartMessageFromDevice == null");
            }

            // Finds the first byte after the preambles in hartHostSpecifier.HartMessageFromDevice
            while (start < (hartHostSpecifier.HartMessageFromDevice.Length - 1) && hartHostSpecifier.HartMessageFromDevice[start] == HartConstData.Preamble)
            {
                // The preamble skip stops one short of the last byte, so the checksum byte itself
                // is never taken for a preamble. A reply made only of preamble bytes leaves start
                // on the last byte, and the XOR below covers nothing.
                start++;
            }

            // The checksum is the XOR of every byte from the delimiter up to, but not including,
            // the last byte. Example: 0x12, 0x34, 0x56 give 0x12^0x34=0x26, then 0x26^0x56=0x70,
            // so the reply must end in 0x70.
            for (i = start; i < (hartHostSpecifier.HartMessageFromDevice.Length - 1); i++)
            {
                check ^= hartHostSpecifier.HartMessageFromDevice[i];
            }

            // The last byte of the reply is taken as the checksum. On a mismatch, the error
            // reports the computed value as two-digit hex, after the whole reply.
            if (check != hartHostSpecifier.HartMessageFromDevice[hartHostSpecifier.HartMessageFromDevice.Length - 1])
            {
                fromString = string.Concat(hartHostSpecifier.HartMessageFromDevice.Select(a => ToStringElement(a)));
                errString = string.Format("Invalid checksum in received HART message. Received message:<{0}> Expected checksum:<{1}>", fromString, check.ToString("X2"));
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationManagerBaseStatus, StatusType.Failed, false), errString);
            }
        }

        /// <summary>
        /// To the string element.
        /// </summary>
        /// <param name="messageByte">The byte.</param>
        /// <returns>Return one string</returns>
        private static string ToStringElement(byte messageByte)
        {
            // Formats the byte as two uppercase hex digits with a leading zero, for example 10
            // becomes "0A". This gives every byte the same width when the messages are joined
            // without separators.
            return messageByte.ToString("X2");
        }
    }
}
