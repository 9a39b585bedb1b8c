/*
 * Builds HART request frames for the Avenger router. Ordinary requests are composed by the base
 * HartMessageBuilder and rewrapped with 0 as the second constructor argument. Identify requests
 * choose a form by host-path prefix: "ByTag\" sends command 11 to a broadcast address with an
 * 8-character tag packed to 6 bytes. "ByLongTag\" sends command 21 with a 32-byte zero-padded tag.
 * "ByUniqueId\" sends command 0 to a 5-byte address parsed from 10 hex digits. Any other path is a
 * polling identify built by the base, with a leading "!" stripped and flagged as a shout. Any
 * failure while building an identify message becomes a StatusException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.Communication.HartInterfaces.AvengerXP;


namespace Velledex.Communication.HartImplementation.AvengerXP
{
    public class AvengerHartMessageBuilder : HartMessageBuilder, IHartMessageBuilder
    {
        /// <summary>
        /// Each prefix ends in a single backslash; the rest of the host path after it is the tag or
        /// unique id.
        /// </summary>
        public static readonly string IdentifyByTag = "ByTag\\";
        public static readonly string IdentifyByLongTag = "ByLongTag\\";
        public static readonly string IdentifyByUniqueId = "ByUniqueId\\";
        
        /// <summary>
        /// All-zero five-byte address used for both tag-based identify commands.
        /// </summary>
        private static readonly byte[] BroadcastAddress = { 0, 0, 0, 0, 0 };
        
        private const byte HartCmd11 = 11;
        private const uint MaxCmd11TagStringLength = 8;
        private const byte HartCmd21 = 21;
        private const uint MaxCmd21TagStringLength = 32;

        private const byte HartCmd0 = 0;
        
        /// <summary>
        /// Two hex characters per byte, so ten characters give the five address bytes.
        /// </summary>
        private const uint RequiredUniqueIdStringLength = 10;

        /// <summary>
        /// Identify-only settings; the polling timeout and retries apply only to the fall-through
        /// polling identify.
        /// </summary>
        private const uint DefaultIdentifyPreambles = 20;
        private const uint DefaultPollingTimeoutMs = 750;
        private const int DefaultPollingRetries = 0;
        private readonly CallContext _callContext;
        public AvengerHartMessageBuilder(IDevicesCommSettings devicesCommSettings, IConfigurationSettings configurationSettings, CallContext callContext) : base(devicesCommSettings, configurationSettings)
        {
            _callContext = callContext;
        }
        

        /// <summary>
        /// The short-frame host path must be a decimal number from 0 to 255; for example "3" gives
        /// address 3, and "300" or "A" makes byte.Parse throw.
        /// </summary>
        protected override byte GetPollingAddressForShortFrame(string hostPath)
        {
            return byte.Parse(hostPath);
        }

        public HostSpecifierBase ComposeRequest(HsiRequestBase hartHsiRequest)
        {
            if (hartHsiRequest == null)
            {
                throw new ArgumentNullException("hartHsiRequest");
            }

            // Only the message bytes and host path of the base result are kept; in the polling
            // identify below, DefaultPollingTimeoutMs is passed in this same constructor position.
            var hartSpec = base.ComposeRequest(hartHsiRequest) as HartHostSpecifier;
            return new AvengerHartHostSpecifier(hartSpec.HartMessageToDevice, 0, hartSpec.HostPath);
        }

        public HostSpecifierBase ComposeRequest(IdentifyRequest hsiRequest)
        {
            if (hsiRequest == null)
            {
                throw new ArgumentNullException("hsiRequest");
            }

            // The "as" cast makes any IdentifyRequest that is not a HartIdentifyRequest null, and
            // the next method's null check then throws.
            return ComposeAvengerHartRequest(hsiRequest as HartIdentifyRequest);
        }

        private HostSpecifierBase ComposeAvengerHartRequest(HartIdentifyRequest hartIdentifyRequest)
        {
            if (hartIdentifyRequest == null)
            {
                throw new ArgumentNullException("hartIdentifyRequest");
            }

            try
            {
                string hostPath;
                HartHostSpecifier identifyMessage;
                bool isShoutRequired;

                // The prefixes are tested in this order, and the first match returns directly.
                if (hartIdentifyRequest.Specifier.HostPath.StartsWith(IdentifyByTag))
                {
                    string tagString = hartIdentifyRequest.Specifier.HostPath.Substring(IdentifyByTag.Length);
                    // Tags longer than 8 characters are rejected; shorter ones are space-padded to
                    // 8, so the packed data is always 6 bytes.
                    if (tagString.Length > MaxCmd11TagStringLength)
                    {
                        throw new ArgumentOutOfRangeException("tagString");
                    }

                    byte[] packedAsciiBytes = StringToPackedAscii(tagString.PadRight((int)MaxCmd11TagStringLength));
                    var tagBytes = new List<byte>();
                    tagBytes.AddRange(packedAsciiBytes);
                    
                    return new AvengerHartHostSpecifier(
                        InitializeHartMessageToDevice(DefaultIdentifyPreambles, BroadcastAddress, hartIdentifyRequest.IsPrimaryMaster, HartCmd11, tagBytes.ToArray()),
                        0, hartIdentifyRequest.Specifier.HostPath);


                }
                else if (hartIdentifyRequest.Specifier.HostPath.StartsWith(IdentifyByLongTag))
                {
                    string tagString = hartIdentifyRequest.Specifier.HostPath.Substring(IdentifyByLongTag.Length);

                    if (tagString.Length > MaxCmd21TagStringLength)
                    {
                        throw new ArgumentOutOfRangeException("tagString");
                    }

                    // Each character is converted directly to a byte; a character above 255 throws
                    // OverflowException, which the catch below wraps. For example, "FT-101" gives
                    // 6 bytes followed by 26 zero bytes.
                    List<byte> tagBytes = tagString.Select(t => Convert.ToByte(t)).ToList();
                    while (tagBytes.Count < MaxCmd21TagStringLength)
                    {
                        tagBytes.Add(0x00);
                    }

                    return new AvengerHartHostSpecifier(
                        InitializeHartMessageToDevice(DefaultIdentifyPreambles, BroadcastAddress, hartIdentifyRequest.IsPrimaryMaster, HartCmd21, tagBytes.ToArray()),
                        0, hartIdentifyRequest.Specifier.HostPath);
                }
                else if (hartIdentifyRequest.Specifier.HostPath.StartsWith(IdentifyByUniqueId))
                {
                    string deviceIdString = hartIdentifyRequest.Specifier.HostPath.Substring(IdentifyByUniqueId.Length);

                    // Exactly ten characters are required. For example, "26A1B2C3D4" yields 0x26,
                    // 0xA1, 0xB2, 0xC3 and 0xD4, and a non-hex character throws FormatException.
                    if (deviceIdString.Length != RequiredUniqueIdStringLength)
                    {
                        throw new ArgumentOutOfRangeException("deviceIdString");
                    }

                    var devIdBytes = new List<byte>();

                    for (int i = 0; i < deviceIdString.Length; i += 2)
                    {
                        devIdBytes.Add(Convert.ToByte(deviceIdString.Substring(i, 2), 16));
                    }

                    // The parsed id is used as the device address instead of the broadcast
                    // address, and command 0 carries no data bytes.
                    return new AvengerHartHostSpecifier(InitializeHartMessageToDevice(DefaultIdentifyPreambles, devIdBytes.ToArray(), hartIdentifyRequest.IsPrimaryMaster, HartCmd0), 0, hartIdentifyRequest.Specifier.HostPath);
                }

                // None of the prefixes matched, so this is a polling identify.
                hostPath = hartIdentifyRequest.Specifier.HostPath;

                isShoutRequired = ShouldShout(ref hostPath);

                // The base composes from the request's host path, so a new request with the "!"
                // stripped is built, keeping the original HsiSid and async result.
                if (isShoutRequired)
                {
                    var newHartRequest = new HartIdentifyRequest(
                        new IdentifyDeviceSpecifier(hartIdentifyRequest.Specifier.HsiSid, hostPath, _callContext), hartIdentifyRequest.AsyncResult);

                    identifyMessage = base.ComposeRequest(newHartRequest) as HartHostSpecifier;
                }
                else
                {
                    identifyMessage = base.ComposeRequest(hartIdentifyRequest) as HartHostSpecifier;
                }

                // The polling form gets a 750 ms timeout, zero retries, the stripped host path and
                // the shout flag.
                return new AvengerHartHostSpecifier(identifyMessage.HartMessageToDevice, DefaultPollingTimeoutMs, hostPath, DefaultPollingRetries, isShoutRequired);
            }
            catch (Exception exc)
            {
                // Also wraps the ArgumentOutOfRangeException, OverflowException and
                // FormatException raised above, so callers see a single exception type.
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error), "Exception building HART identify message.", exc);
            }
        }

        /// <summary>
        /// Strips one leading "!" in place and reports whether it was there; "!5" becomes "5" and
        /// returns true, while "5" is left unchanged and returns false.
        /// </summary>
        private bool ShouldShout(ref string hostPath)
        {
            bool isShoutRequired = false;

            if (hostPath.StartsWith("!"))
            {
                hostPath = hostPath.Remove(0, 1);
                isShoutRequired = true;
            }
            return isShoutRequired;
        }

        /// <summary>
        /// Packs characters six bits each, so four characters fill three bytes.
        /// </summary>
        private static byte[] StringToPackedAscii(string srcString)
        {
            if (srcString == null)
            {
                throw new ArgumentNullException("srcString");
            }

            uint unpackedStringLen = (uint)srcString.Length;

            // Calculate buffer length
            uint packedBufferLen = unpackedStringLen * 3 / 4;
            // Rounds length × 3 / 4 up: 8 characters give 24 / 4 = 6 bytes, while 5 characters
            // give 15 / 4 = 3 with remainder 3, so 4 bytes.
            if ((unpackedStringLen * 3 % 4) != 0)
            {
                packedBufferLen++; // Add one if packing doesn't align on byte boundary
            }

            var packedBytes = new byte[packedBufferLen];
            int packedIndex = 0;
            int value;

            const byte ASCII_CONTROL_MAX = 64;
            const byte ASCII_CHAR_MAX = 95;

            // Pack 4 unpacked bytes into 3 packed bytes

            for (int i = 0; i < unpackedStringLen; i++)
            {
                if (i < srcString.Length)
                {
                    value = srcString[i];
                }
                else
                {
                    value = ' '; // Pad with space
                }

                byte packValue = (byte)value;

                // Characters 64 to 95 ('@' to '_') drop by 64 into 0 to 31, and 32 to 63 keep
                // their value; for example, 'A' (65) becomes 1 and ' ' (32) stays 32.
                if ((packValue >= ASCII_CONTROL_MAX) &&
                    (packValue <= ASCII_CHAR_MAX))
                {
                    packValue -= ASCII_CONTROL_MAX;
                }

                // Anything still above six bits, such as lowercase letters or control characters,
                // cannot be packed and aborts the whole conversion.
                if (packValue > 0x3F)
                {
                    string msg = string.Format("Value to pack is out of range. Value <0x{0:X}>", packValue);

                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationsErrors, StatusType.Error), msg);
                }

                // Character 0 fills the top 6 bits of a byte. Character 1 puts 2 bits into that
                // byte's low end and 4 bits into the next byte. Character 2 puts 4 bits there and
                // 2 bits into the third byte. Character 3 fills the third byte's low 6 bits, and
                // packedIndex advances each time a byte is complete.
                switch (i % 4)
                {
                    case 0:
                        packedBytes[packedIndex] = (byte)(packValue << 2);
                        break;
                    case 1:
                        packedBytes[packedIndex++] |= (byte)((packValue & 0x30) >> 4);
                        packedBytes[packedIndex] = (byte)((packValue & 0x0F) << 4);
                        break;
                    case 2:
                        packedBytes[packedIndex++] |= (byte)((packValue & 0x3C) >> 2);
                        packedBytes[packedIndex] = (byte)((packValue & 0x03) << 6);
                        break;
                    case 3:
                        packedBytes[packedIndex++] |= (byte)(packValue & 0x3F);
                        break;
                }
            }

            return packedBytes;
        }
    }
}
