/*
 * Parses a HART slave-to-master reply frame into its command, response code, field device status
 * and data bytes, then turns the data of an identity reply into a device information object.
 * CreateDeviceInformation calls DecomposeHartResponse first, checks the command and response code,
 * and then picks a V5, V6 or V7 object from the first data byte and a revision byte. The Decompose
 * overloads chain from V7 down to V5, and each one adds fields at higher offsets. Malformed frames
 * give null from the parser and a StatusException from the creator.
 */
using System;
using System.Net;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    public class HartDeviceInformationCreator
    {
        /// <summary>
        /// Marker value for the first data byte. When it is present, the data uses the layout with
        /// the manufacturer code at offset 1; otherwise the shorter legacy layout is used.
        /// </summary>
        private const byte Command0ExpansionCode = 254;

        /// <summary>
        /// Returns null rather than throwing on an empty, truncated or unrecognized frame. Bytes
        /// after the data field are not read.
        /// </summary>
        public HartResponseData DecomposeHartResponse(byte[] hartMessageFromDevice)
        {
            var hartByteData = new byte[0];
            byte hartCommand, hartByteCount, hartResponseCode, hartFieldDeviceStatus;

            var index = 0;
            uint expansionBytesPresent = 0;

            if (hartMessageFromDevice.Length == 0)
                return null;

            // Skip the preamble
            while (index < hartMessageFromDevice.Length - 1 && hartMessageFromDevice[index] == HartConstData.Preamble)
                index++;

            // The preamble loop stops one byte short of the end, so index is a valid position here
            // even when the whole frame is preamble.
            if (hartMessageFromDevice[index] == HartConstData.SfSlaveToMaster)
            {
                // Short frame
                index += 1;
            }
            else if (hartMessageFromDevice[index] == HartConstData.LfSlaveToMaster)
            {
                // Long frame
                if (index + 1 >= hartMessageFromDevice.Length)
                    return null;
                // Bit 6 of the byte after the delimiter gives the expansion flag, 0 or 1, which is
                // passed through to the result unchanged.
                expansionBytesPresent = (uint) ((hartMessageFromDevice[index + 1] >> 6) & 0x01);
                // Moves forward by DeviceIdLength from the delimiter. The reads below
                // pre-increment index, so the command comes from the byte after this position.
                index += HartConstData.DeviceIdLength;
            }
            else
            {
                return null;
            }

            // The four header reads below touch index+1 through index+4, so index+4 must lie
            // inside the array.
            if (index + 4 >= hartMessageFromDevice.Length)
                return null;

            // Each read pre-increments index, so after the fourth read index points at the status
            // byte.
            hartCommand = hartMessageFromDevice[index += 1];
            hartByteCount = hartMessageFromDevice[index += 1];
            hartResponseCode = hartMessageFromDevice[index += 1];
            hartFieldDeviceStatus = hartMessageFromDevice[index += 1];
            // The byte count covers the response code and the status byte, so the data length is
            // the count minus 2, and a count of 2 or less leaves the data empty. Example: with the
            // delimiter at 3 in a short frame, the status byte sits at 8; a count of 14 gives 12
            // data bytes copied from 9 to 20, so the frame needs a length of at least 21.
            if (hartByteCount > 2)
            {
                var hartByteLength = hartByteCount - 2;
                if (index + 1 + hartByteLength > hartMessageFromDevice.Length)
                    return null;
                hartByteData = new byte[hartByteLength];
                Array.Copy(hartMessageFromDevice, index += 1, hartByteData, 0, hartByteLength);
            }

            return new HartResponseData(hartCommand, hartResponseCode, hartFieldDeviceStatus, hartByteData, expansionBytesPresent);
        }


        /// <summary>
        /// Throws StatusException instead of returning null on every failure path, including data
        /// that is too short.
        /// </summary>
        public DeviceInformation CreateDeviceInformation(byte[] hartMessageFromDevice)
        {

            var hartResponseData = DecomposeHartResponse(hartMessageFromDevice);
            DeviceInformation info = null;

            if (hartResponseData == null)
            {
                throw new StatusException(new Velledex.CCS.Common.Status.Status(StatusCodes.CommunicationManagerStatus.InvalidResponseFromDevice, StatusType.Error, false),
                    "Invalid Response - Malformed frame");
            }

            // Only commands 0, 11 and 21 with response code 0 are accepted. The error message
            // includes the raw data as hyphenated hex for diagnosis.
            if ((hartResponseData.HartCommand != 0 && hartResponseData.HartCommand != 11 && hartResponseData.HartCommand != 21)
                || hartResponseData.HartResponseCode != 0)
            {
                throw new StatusException(new Velledex.CCS.Common.Status.Status(StatusCodes.CommunicationManagerStatus.InvalidResponseFromDevice, StatusType.Error, false), $"Invalid Response - Command [{hartResponseData.HartCommand}], " +
                                                            $"ResponseCode [{hartResponseData.HartResponseCode}], FieldDeviceStatus [{hartResponseData.HartFieldDeviceStatus}], " +
                                                            $"Data[{BitConverter.ToString(hartResponseData.ResponseData)}]");
            }

            // 10 bytes is the size of the legacy layout; the Decompose overloads check their own
            // larger minimums.
            EnsureLength(hartResponseData.ResponseData, 10);

            // With no marker, the legacy V5 layout is used. Otherwise byte 4, which Decompose
            // reads as the universal command revision, picks V5 for 5 or below, V6 for 6 and V7
            // for anything higher. Example: data starting with 254 and with byte 4 equal to 7
            // yields a HartDeviceInformationV7.
            if (hartResponseData.ResponseData[0] != Command0ExpansionCode)
            {
                var deviceInfo = new HartDeviceInformationV5();
                this.DecomposeLegacy(hartResponseData.ResponseData, deviceInfo);
                info = deviceInfo;
            }
            else if (hartResponseData.ResponseData[4] <= 5)
            {
                var deviceInfo = new HartDeviceInformationV5();
                this.Decompose(hartResponseData.ResponseData, deviceInfo);
                info = deviceInfo;
            }
            else if (hartResponseData.ResponseData[4] == 6)
            {
                var deviceInfo = new HartDeviceInformationV6();
                this.Decompose(hartResponseData.ResponseData, deviceInfo);
                info = deviceInfo;
            }
            else
            {
                var deviceInfo = new HartDeviceInformationV7();
                this.Decompose(hartResponseData.ResponseData, deviceInfo);
                info = deviceInfo;
            }
            return info;
        }


        private void DecomposeLegacy(byte[] response, HartDeviceInformationV5 deviceInformation)
        {
            // The legacy layout carries no manufacturer byte, so a fixed code is assigned, and
            // every other field sits one byte earlier than in Decompose.
            deviceInformation.ManufacturerCode = 38;
            deviceInformation.DeviceTypeCode = response[0];
            deviceInformation.NumberOfPreamblesRequired = response[1];
            deviceInformation.UniversalCommandRevision = response[2];
            deviceInformation.DeviceSpecificCommandRevision = response[3];
            deviceInformation.SoftwareRevision = response[4];
            deviceInformation.HardwareRevision = response[5];
            deviceInformation.DeviceFunctionFlags = response[6];
            deviceInformation.DeviceId = new byte[] {
                    response[7],
                    response[8],
                    response[9]};
        }

        /// <summary>
        /// Throws StatusException giving the actual and required lengths and the data in hex.
        /// </summary>
        private static void EnsureLength(byte[] response, int minimumLength)
        {
            if (response.Length < minimumLength)
            {
                throw new StatusException(new Velledex.CCS.Common.Status.Status(StatusCodes.CommunicationManagerStatus.InvalidResponseFromDevice, StatusType.Error, false),
                    $"Invalid Response - Data length [{response.Length}] is less than [{minimumLength}], Data[{BitConverter.ToString(response)}]");
            }
        }

        /// <summary>
        /// Offset 0 holds the marker and is skipped; 12 bytes are needed for offsets up to 11.
        /// </summary>
        private void Decompose(byte[] response, HartDeviceInformationV5 deviceInformation)
        {
            EnsureLength(response, 12);
            deviceInformation.ManufacturerCode = response[1];
            deviceInformation.DeviceTypeCode = response[2];
            deviceInformation.NumberOfPreamblesRequired = response[3];
            deviceInformation.UniversalCommandRevision = response[4];
            deviceInformation.DeviceSpecificCommandRevision = response[5];
            deviceInformation.SoftwareRevision = response[6];
            deviceInformation.HardwareRevision = response[7];
            deviceInformation.DeviceFunctionFlags = response[8];
            deviceInformation.DeviceId = new byte[] {
                    response[9],
                    response[10],
                    response[11]};
        }

        private void Decompose(byte[] response, HartDeviceInformationV6 deviceInformation)
        {
            // Fills the shared fields first, which also checks the 12-byte minimum, before
            // requiring 17 bytes for its own fields.
            Decompose(response, (HartDeviceInformationV5)deviceInformation);
            EnsureLength(response, 17);
            deviceInformation.MinimumNumberOfPreamblesFromSlave = response[12];
            deviceInformation.MaximumNumberOfDeviceVariables = response[13];
            // The two bytes are stored most significant first, and NetworkToHostOrder turns them
            // into a host value, so bytes 0x01 0x02 give 258.
            deviceInformation.ConfigurationChangeCounter = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(response, 14));
            deviceInformation.ExtendedFieldDeviceStatus = response[16];
        }


        private void Decompose(byte[] response, HartDeviceInformationV7 deviceInformation)
        {
            if (response == null)
                throw new ArgumentNullException(nameof(response));
            // Checks for 19 bytes before the base calls, so the manufacturer identification code
            // at 17 and 18 is present.
            EnsureLength(response, 19);
            Decompose(response, (HartDeviceInformationV6)deviceInformation);
            deviceInformation.ManufacturerIdentificationCode = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(response, 17));
            // The distributor code and device profile are optional trailing fields. A 20-byte
            // reply gives 0 for both, 21 bytes fills only the code, and 22 or more fills both.
            deviceInformation.PrivateLabelDistributorCode = (ushort)(response.Length > 20 ? IPAddress.NetworkToHostOrder(BitConverter.ToInt16(response, 19)) : 0);
            deviceInformation.DeviceProfile = response.Length >= 22 ? response[21] : (byte)0;
        }
    }
}
