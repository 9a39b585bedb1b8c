/*
 * Checks the HART command service and handler from a HartRig: building a request for a variable,
 * parsing replies into item values and mapping response codes. Request builds the request for an
 * item and operation and takes other request items from the rig's workspace Values.
 * ParseResponseQuality turns a HartResponseData into entries per item and an overall quality.
 * InterpretCommunicationResult turns the same reply into a status. The handler test covers how
 * command numbers from 254 up are packed into command 31. The rig is disposed after every test
 * through IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Protocol.Hart;
using Xunit;

namespace HartRule.Tests
{
    /// <summary>
    /// 091's HART command service and handler: a variable's request built from the EDD's command
    /// transaction, the reply parsed into its values, and the response codes.
    /// </summary>
    public class HartCommandTests : IDisposable
    {
        /// <summary>
        /// Item ids the rig's EDD uses. 150 and 151 hold the reply's response code and device
        /// status.
        /// </summary>
        private const uint ResponseCode = 150, DeviceStatus = 151, PvUnit = 0x4013, Pressure = 0x4014,
            Tag = 0x4016, Descriptor = 0x4017, Date = 0x4018;

        private readonly HartRig _rig = new HartRig();

        public void Dispose() => _rig.Dispose();

        /// <summary>
        /// Flattens parts into one byte array: byte arrays are copied in, and other values go
        /// through Convert.ToByte, which throws above 255. For example, Bytes(12, Float(x)) gives 1
        /// + 4 bytes.
        /// </summary>
        private static byte[] Bytes(params object[] parts) =>
            parts.SelectMany(p => p is byte[] b ? b : new[] { Convert.ToByte(p) }).ToArray();

        [Fact]
        public void Reading_the_PV_sends_command_1_and_its_reply_gives_the_unit_and_pressure()
        {
            var request = _rig.Request(Pressure, RequestOperation.Read);

            var data = (HartRequestData)request.Request;
            Assert.Equal(1, data.HartCommand);
            Assert.Empty(data.RequestData);
            // The priority comes from the command service and is not set by the test.
            Assert.Equal(5u, data.Priority);

            // The simulated device's answer: response code 0, device status 0, unit kPa (12), 101.325.
            var quality = _rig.Commands.ParseResponseQuality(request,
                new HartResponseData(1, 0, 0, Bytes(12, HartRig.Float(101.325f)), 0), out var entries, out var responseCode);

            Assert.Equal(QualityEnum.Good, quality.Quality);
            Assert.Equal(0, responseCode);
            // Groups the parsed entries by item id, covering the status items as well as the reply
            // data items.
            var values = HartRig.ByItem(entries);
            Assert.Equal(101.325f, values[Pressure].Value);
            Assert.Equal(12UL, values[PvUnit].Value);
            Assert.Equal(0u, values[ResponseCode].Value);
            Assert.Equal(0u, values[DeviceStatus].Value);
            Assert.All(values.Values, v => Assert.Equal(QualityEnum.Good, v.Quality.Quality));
        }

        [Fact]
        public void Writing_the_tag_sends_command_18_with_the_tag_and_the_other_request_items_from_the_workspace()
        {
            // Command 18 also needs the descriptor and date. They must be in the workspace before
            // the request is built.
            _rig.Values[Descriptor] = "PRESSURE";
            _rig.Values[Date] = new DateTime(2024, 5, 17);

            var request = _rig.Request(Tag, RequestOperation.Write, "PT-301");

            var data = (HartRequestData)request.Request;
            Assert.Equal(18, data.HartCommand);
            // tag (packed ASCII, 8 characters in 6 bytes), descriptor (16 in 12), date (day, month, year - 1900)
            Assert.Equal(21, data.RequestData.Length);
            Assert.Equal(new byte[] { 0x41, 0x4B, 0x73, 0xC3, 0x18, 0x20 }, data.RequestData.Take(6));
            Assert.Equal(new byte[] { 17, 5, 124 }, data.RequestData.Skip(18));

            // The device echoes the request items; the reply gives them back as values.
            _rig.Commands.ParseResponseQuality(request, new HartResponseData(18, 0, 0, data.RequestData, 0), out var entries, out _);
            var values = HartRig.ByItem(entries);
            // Parsing pads the tag to 8 characters and the descriptor to 16 with spaces, so the
            // values do not match the strings that were written.
            Assert.Equal("PT-301  ", values[Tag].Value);
            Assert.Equal("PRESSURE        ", values[Descriptor].Value);
            Assert.Equal(new DateTime(2024, 5, 17), values[Date].Value);

            // A request item the workspace has no usable value for stops the command.
            _rig.Values.TryRemove(Date, out _);
            var failed = Assert.Throws<StatusException>(() => _rig.Request(Tag, RequestOperation.Write, "PT-301"));
            Assert.Equal(ConfigurationStatusCode.CommandNotFound, failed.Status.StatusData);
            Assert.Equal(ConfigurationStatusCode.ReadingPreRequisiteValueFailed, Assert.Single(failed.Status.InnerStatuses).StatusData);
        }

        [Fact]
        public void Command_numbers_from_254_go_out_as_command_31_with_the_number_in_the_first_two_data_bytes()
        {
            var transaction = _rig.Eddservice.GetCommandTransactionDefinitionByItemId(_rig.Context, 0x2001, 0).Transaction;
            // Reads item 0x2001's transaction but asks for command number 1024, which is above the
            // 253 a single byte can carry.
            var request = new ReferenceCommandRequest(1024, RequestOperation.Read, transaction, "read_primary_variable", 0x2001);

            _rig.Handler.WriteHartCommand(request, _rig.Director, null, _rig.Context, out var command, out var data);
            Assert.Equal(31u, command);
            // 1024 is 0x0400, sent high byte first as 0x04 0x00 in front of the request's own
            // data, which is empty here.
            Assert.Equal(new byte[] { 0x04, 0x00 }, data);

            // The reply carries the number back in front of the reply items.
            Assert.False(_rig.Handler.TryParseHartResponse(request, new HartResponseData(31, 0, 0, Bytes(0x04, 0x00, 7, HartRig.Float(2.5f)), 0),
                _rig.Director, _rig.Context, out var replied, out var entries));
            Assert.Equal(1024u, replied);
            Assert.Equal(2.5f, HartRig.ByItem(entries)[Pressure].Value);

            // A reply of another extended command doesn't answer this one.
            var mismatch = Assert.Throws<StatusException>(() => _rig.Handler.TryParseHartResponse(request,
                new HartResponseData(31, 0, 0, Bytes(0x04, 0x01, 7, HartRig.Float(2.5f)), 0), _rig.Director, _rig.Context, out _, out _));
            Assert.Equal(ConfigurationStatusCode.CommandResponseMismatch, mismatch.Status.StatusData);
        }

        [Fact]
        public void Response_codes_give_the_values_and_the_status_the_command_definition_gives_them()
        {
            var request = _rig.Request(Pressure, RequestOperation.Read);
            var withData = Bytes(12, HartRig.Float(101.325f));

            // Bit 7: a communication error; no item has a value.
            var quality = _rig.Commands.ParseResponseQuality(request, new HartResponseData(1, 0x88, 0, new byte[0], 0), out var entries, out _);
            Assert.Equal(QualityEnum.DeviceCommunicationError, quality.Quality);
            // The additional information pairs the response code 0x88 with command 1.
            Assert.Equal(new CommunicationStatus(0x88, 1), quality.AdditionalInformation);
            Assert.Equal(new uint[] { ResponseCode, DeviceStatus, PvUnit, Pressure }, HartRig.ByItem(entries).Keys.OrderBy(k => k));
            Assert.All(HartRig.ByItem(entries).Values, v => Assert.Equal(QualityEnum.DeviceCommunicationError, v.Quality.Quality));
            var status = _rig.Commands.InterpretCommunicationResult(request, new HartResponseData(1, 0x88, 0, new byte[0], 0), out var response);
            Assert.Equal(ConfigurationStatusCode.CommunicationError, status.StatusData);
            Assert.Equal(new CommunicationStatus(0x88, 1), response);

            // 16, a mode error: the reply has no data, so the values are device errors with the code.
            quality = _rig.Commands.ParseResponseQuality(request, new HartResponseData(1, 16, 0, new byte[0], 0), out entries, out var code);
            Assert.Equal(QualityEnum.Good, quality.Quality);
            Assert.Equal(16, code);
            var values = HartRig.ByItem(entries);
            Assert.Equal(16u, values[ResponseCode].Value);
            foreach (var item in new[] { PvUnit, Pressure })
            {
                Assert.Null(values[item].Value);
                Assert.Equal(QualityEnum.DeviceError, values[item].Quality.Quality);
                var deviceStatus = Assert.IsType<DeviceResponseStatus>(values[item].Quality.AdditionalInformation);
                Assert.Equal(16, deviceStatus.CommandResponseCode.Value);
                Assert.Equal(ResponseCodeType.ModeError, deviceStatus.CommandResponseCode.Type);
                // The device status names the transaction's item 0x2001, not the Pressure item
                // that was asked for.
                Assert.Equal(0x2001u, deviceStatus.CommandItemId);
            }
            status = _rig.Commands.InterpretCommunicationResult(request, new HartResponseData(1, 16, 0, new byte[0], 0), out response);
            Assert.Equal(ConfigurationStatusCode.DeviceResponseError, status.StatusData);
            // The description comes from the command definition for code 16.
            Assert.Equal("Access restricted", ((DeviceResponseStatus)response).CommandResponseCode.Description);

            // 8, a warning: the data the reply carries is kept.
            _rig.Commands.ParseResponseQuality(request, new HartResponseData(1, 8, 0, withData, 0), out entries, out _);
            Assert.Equal(101.325f, HartRig.ByItem(entries)[Pressure].Value);
            Assert.Equal(QualityEnum.Good, HartRig.ByItem(entries)[Pressure].Quality.Quality);
            status = _rig.Commands.InterpretCommunicationResult(request, new HartResponseData(1, 8, 0, withData, 0), out response);
            Assert.Equal(ConfigurationStatusCode.DeviceResponseWarning, status.StatusData);

            // 0: success.
            status = _rig.Commands.InterpretCommunicationResult(request, new HartResponseData(1, 0, 0, withData, 0), out response);
            Assert.True(status.IsSuccessful);
            // With code 0 the status is successful and no response information is given.
            Assert.Null(response);
        }
    }
}
