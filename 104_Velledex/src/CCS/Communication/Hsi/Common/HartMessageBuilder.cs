/*
 * Builds HART request frames from HSI requests and turns received HART bytes back into result
 * objects. The public ComposeRequest overloads null-check their argument and downcast it to a
 * HART-specific request, and the private overloads then assemble a frame: preambles, delimiter,
 * address, command, byte count, data and an XOR check byte. Regular requests take their preamble
 * count, device id, host path and frame type from per-device comm settings. Identify requests
 * always use a short frame with 19 preambles and a polling address supplied by the derived class.
 * Any exception while building a frame is rethrown as a StatusException carrying
 * InvalidConfiguration.
 */
namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Communication.Hsi.Interfaces;
    using Velledex.CCS.Communication.Interfaces;
    using Velledex.CCS.HsiServices.Interfaces;

    /// <summary>
    /// Derived classes must supply GetPollingAddressForShortFrame, which is the only abstract step
    /// and is used only when building identify frames.
    /// </summary>
    public abstract class HartMessageBuilder : IHartMessageBuilder
    {
        /// <summary>
        /// Only devicesCommSettings is null-checked; configurationSettings is read only when
        /// composing an identify request.
        /// </summary>
        protected HartMessageBuilder(IDevicesCommSettings devicesCommSettings, IConfigurationSettings configurationSettings)
        {
            if (devicesCommSettings == null)
            {
                throw new ArgumentNullException(nameof(devicesCommSettings));
            }

            this.deviceSettings = devicesCommSettings;
            this.configurationSettings = configurationSettings;
        }

        #region IMessageBuilder

        public HostSpecifierBase ComposeRequest(HsiRequestBase request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The as-expression has static type HartHsiRequest, so overload resolution picks the
            // private overload rather than calling this method again.
            return this.ComposeRequest(request as HartHsiRequest);
        }

        public HostSpecifierBase ComposeRequest(IdentifyRequest hsiRequest)
        {
            if (hsiRequest == null)
            {
                throw new ArgumentNullException(nameof(hsiRequest));
            }

            // As above, the cast makes the call bind to the private HartIdentifyRequest overload.
            return this.ComposeRequest(hsiRequest as HartIdentifyRequest);
        }

        public ResponseBase DecomposeResponse(HostSpecifierBase hostSpec)
        {
            if (hostSpec == null)
            {
                throw new ArgumentNullException(nameof(hostSpec));
            }
            
            var deviceInfoCreator = new HartDeviceInformationCreator();
            // An explicit cast, so a host specifier of another type throws InvalidCastException
            // here instead of reaching the creator.
            var hartHostSpec = (HartHostSpecifier) hostSpec;
            return deviceInfoCreator.DecomposeHartResponse(hartHostSpec.HartMessageFromDevice);
        }

        public DeviceInformation FetchDeviceInformation(HostSpecifierBase sendToHostSpec)
        {
            var deviceInfoCreator = new HartDeviceInformationCreator();
            var hartHostSpec = (HartHostSpecifier) sendToHostSpec;
            return deviceInfoCreator.CreateDeviceInformation(hartHostSpec.HartMessageFromDevice);
        }

        #endregion

        private HartHostSpecifier ComposeRequest(HartHsiRequest request)
        {
            HartHostSpecifier hostSpecifier;
            var sendRequestSpec = request.Specifier;
            var requestData = (HartRequestData)sendRequestSpec.RequestData;
            // This lookup sits outside the try, so only failures in the settings reads and frame
            // building below are wrapped as InvalidConfiguration.
            var commSettings = this.deviceSettings.GetCommSetting(sendRequestSpec.Device);

            try
            {
                // If this yields 0, the frame builders throw InvalidDataException, which the catch
                // below reports as InvalidConfiguration.
                var minPreambles = commSettings.Get<uint>("MinPreambles", 0);
                var deviceId = commSettings.Get<byte[]>("DeviceId");
                var hostPath = commSettings.Get<string>("HostPath");

                // In a short frame the host path doubles as the polling address, parsed as a
                // decimal number by Convert.ToByte, so "3" gives address 3 and a value outside 0
                // to 255 throws. DeviceId is read but not used on this path.
                if (commSettings.Get<bool>("UseShortFrame", false))
                {
                    hostSpecifier = new HartHostSpecifier(
                        this.InitializeShortMessageToDevice(
                            minPreambles, 
                            Convert.ToByte(hostPath), 
                            request.IsPrimaryMaster, 
                            requestData.HartCommand, 
                            requestData.RequestData),
                        requestData.TimeoutMs,
                        hostPath);
                }
                else
                {
                    hostSpecifier = new HartHostSpecifier(
                        this.InitializeHartMessageToDevice(
                            minPreambles, 
                            deviceId, 
                            request.IsPrimaryMaster,
                            requestData.HartCommand,
                            requestData.RequestData),
                        requestData.TimeoutMs,
                        hostPath);
                }
            }
            catch (Exception e)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.InvalidConfiguration), "Exception building HART message.", e);
            }

            return hostSpecifier;
        }
    
        private HartHostSpecifier ComposeRequest(HartIdentifyRequest request)
        {
            HartHostSpecifier hostSpecifier;
            var data = new HartRequestData(0, new byte[0], this.configurationSettings.DeviceIdentificationCommPriority, 0);

            try
            {
                // Identify frames ignore the configured MinPreambles and always send this fixed
                // count.
                const uint MinNumberOfPreambles = 19;
                var pollingaddress = this.GetPollingAddressForShortFrame(request.Specifier.HostPath);
                    
                hostSpecifier = new HartHostSpecifier(
                    this.InitializeShortMessageToDevice(
                        MinNumberOfPreambles,
                        pollingaddress,
                        request.IsPrimaryMaster,
                        data.HartCommand,
                        data.RequestData),
                    data.TimeoutMs,
                    request.Specifier.HostPath);
            }
            catch (Exception e)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.InvalidConfiguration), "Exception building HART message.", e);
            }

            return hostSpecifier;
        }

        /// <summary>
        /// Short frame layout: minPreambles preamble bytes, the short delimiter, one address byte,
        /// the command, a byte count, the data, then the check byte. For example, 5 preambles,
        /// command 0 and no data give a 10-byte frame.
        /// </summary>
        private byte[] InitializeShortMessageToDevice(uint minPreambles, byte deviceId, bool primaryMaster, byte hartCommand, byte[] requestData)
        {
            if (minPreambles < 1)
            {
                throw new InvalidDataException(nameof(minPreambles));
            }

            var message = new List<byte>();

            for (int i = 0; i < minPreambles; i++)
            {
                message.Add(HartConstData.Preamble);
            }

            message.Add(HartConstData.SfMasterToSlave);

            if (primaryMaster)
            {
                deviceId |= HartConstData.PrimaryMasterBit;
            }

            // Bit 6 is cleared whatever the input. Unlike the long frame, bit 7 of the given
            // address is kept when primaryMaster is false.
            deviceId &= 0xBF;

            message.Add(deviceId);
            message.Add(hartCommand);

            if (requestData == null || requestData.Length == 0)
            {
                // The count byte is always present, so an empty payload still yields a well-formed
                // frame ending in a zero count and the check byte.
                message.Add(0); // adding space for the size of the data
            }
            else
            {
                message.Add((byte)requestData.Length);
                message.AddRange(requestData);
            }

            // The check byte covers every byte built so far; CalcCheckByte itself skips the
            // leading preambles.
            message.Add(CalcCheckByte(message.ToArray()));

            return message.ToArray();
        }

        /// <summary>
        /// Long-frame builder, protected so that derived classes can build frames directly. The
        /// device id must be exactly DeviceIdLength bytes.
        /// </summary>
        protected byte[] InitializeHartMessageToDevice(uint minPreambles, byte[] deviceId, bool primaryMaster, byte hartCommand, byte[] requestData = null)
        {
            if (minPreambles < 1)
            {
                throw new InvalidDataException(nameof(minPreambles));
            }

            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            if (deviceId.Length != HartConstData.DeviceIdLength)
            {
                throw new InvalidDataException(nameof(deviceId));
            }

            var message = new byte[0];
            var preamble = new byte[] {HartConstData.Preamble};
            var delimiter = new byte[] { HartConstData.LfMasterToSlave };
            var command = new byte[] {hartCommand};
            var byteCount = new byte[1];
            var checkByte = new byte[1];
            
            for (int i = 0; i < minPreambles; i++)
            {
                message = message.Concat(preamble).ToArray();
            }

            message = message.Concat(delimiter).ToArray();
            // Concat copies the id into a new array, so the bit changes below alter the frame and
            // not the caller's deviceId array.
            message = message.Concat(deviceId).ToArray();

            if (primaryMaster)
            {
                // Length minus DeviceIdLength is the index of the first id byte just appended. For
                // a primary master, the master bit is set on that byte and then bit 6 is cleared.
                message[message.Length - HartConstData.DeviceIdLength] = (byte)(message[message.Length - HartConstData.DeviceIdLength] | HartConstData.PrimaryMasterBit);
                message[message.Length - HartConstData.DeviceIdLength] = (byte)(message[message.Length - HartConstData.DeviceIdLength] & 0xBF);
            }
            else
            {
                // For a secondary master, mask 0x3F clears both bits 6 and 7 of the first id byte.
                message[message.Length - HartConstData.DeviceIdLength] = (byte)(message[message.Length - HartConstData.DeviceIdLength] & 0x3F);
            }
            
            message = message.Concat(command).ToArray();

            if (requestData == null || requestData.Length == 0)
            {
                byteCount[0] = 0; // adding space for the size of the data
                message = message.Concat(byteCount).ToArray();
            }
            else
            {
                byteCount[0] = (byte)requestData.Length;
                message = message.Concat(byteCount).ToArray();
                message = message.Concat(requestData).ToArray();
            }

            checkByte[0] = CalcCheckByte(message);
            
            message = message.Concat(checkByte).ToArray();

            return message;
        }

        /// <summary>
        /// XORs every byte from the first non-preamble byte to the end. For preambles followed by
        /// bytes d, a, c and 0, the result is d^a^c^0. The first loop stops before the last index,
        /// so an all-preamble array still XORs its final byte, and an empty array returns 0.
        /// </summary>
        private static byte CalcCheckByte(byte[] messageBytes)
        {
            int i;
            int counter;
            byte checkByte = 0;
            for (i = 0; (i < (messageBytes.Length - 1)) && (messageBytes[i] == HartConstData.Preamble); i++)
            {
            }

            for (counter = i; counter <= (messageBytes.Length - 1); counter++)
            {
                checkByte ^= messageBytes[counter];
            }

            return checkByte;
        }

        /// <summary>
        /// Maps a host path to the one-byte polling address placed in identify short frames.
        /// </summary>
        protected abstract byte GetPollingAddressForShortFrame(string hostPath);

        /// <summary>
        /// Source of the communication priority used when building identify request data.
        /// </summary>
        private readonly IConfigurationSettings configurationSettings;
        /// <summary>
        /// Supplies the per-device settings (MinPreambles, DeviceId, HostPath, UseShortFrame) read
        /// when composing regular requests.
        /// </summary>
        private readonly IDevicesCommSettings deviceSettings;
    }
}
