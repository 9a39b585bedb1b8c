/*
 * Feeds small UID layout XML strings to UidLayoutFactory.CreateBaseT. Malformed XML, a root with
 * no Menu child and a wrong root element must each throw a StatusException carrying
 * ClientStatus.ParseFailed. A parsed Menu must answer bad or missing elements with a status or
 * null instead of throwing.
 */
using System;
using System.Linq;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Common.Status.StatusCodes;
using Xunit;

namespace ClientModel.Tests
{
    public class UidLayoutTests
    {
        /// <summary>
        /// Each case builds its own factory with a recording logger, so cases share no instance.
        /// </summary>
        private static UidLayoutFactory Factory() => new UidLayoutFactory(new LayoutInformationFactory(), new RecordingLogger());

        [Theory]
        [InlineData("<UidLayoutInformation><Menu>")]
        [InlineData("<UidLayoutInformation />")]
        [InlineData("<SomethingElse><Menu /></SomethingElse>")]
        public void UnusableUidXmlFailsWithParseFailed(string xml)
        {
            var thrown = Assert.Throws<StatusException>(() => Factory().CreateBaseT(xml));

            Assert.Equal(ClientStatus.ParseFailed, thrown.Status.StatusData);
            Assert.False(thrown.Status.IsSuccessful);
        }

        [Fact]
        public void ElementValuesFollowTheirTextOrStatus()
        {
            // The cast fails the test with an InvalidCastException if the Menu element does not
            // come back as a MenuT.
            var record = (MenuT)Factory().CreateBaseT(
                "<UidLayoutInformation><Menu><Validity>yes</Validity><Visibility><AttributeStatus><Status /></AttributeStatus>True</Visibility><Items /></Menu></UidLayoutInformation>");

            // Text that is no boolean gives a status, not an exception.
            var validity = Assert.IsType<Status>(record.GetValidity());
            Assert.Equal(ClientStatus.InvalidUidXmlBooleanInformation, validity.StatusData);
            // A status beside the text wins over the text.
            Assert.IsType<AttributeStatusT>(record.GetVisibility());
            // Missing elements give no value, and an empty list gives an empty list.
            Assert.Null(record.GetLabel());
            // The empty Items element must yield an empty list, not null.
            Assert.Empty((System.Collections.IList)record.Items.FlattenItems());
        }
    }
}
