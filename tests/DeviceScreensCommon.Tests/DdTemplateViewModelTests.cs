/*
 * Checks that when the view throws while applying a device description template,
 * DdTemplateViewModel ends with the failure status text and logs an entry that carries the
 * exception.
 */
using System;
using System.Threading;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class DdTemplateViewModelTests
    {
        [Fact]
        public void ATemplateTheDeviceFailsToApplyEndsAsFailedAndIsLogged()
        {
            var view = new Mock<IView>();
            // Only the template named Standard throws, matching the name passed to the view model
            // below.
            view.Setup(v => v.ApplyDdTemplate("Standard")).Throws(new InvalidOperationException("device gone"));
            var logger = new ListLogger();
            var template = new DdTemplateViewModel(view.Object, new SingleResult<IDdTemplate>(Mock.Of<IDdTemplate>(t => t.BrowseName == "Standard")), "Standard", null, logger);

            template.ApplyDdTemplate(view.Object);

            // The status is polled for up to 30 seconds rather than read once, and the last status
            // is shown if it never reaches the failure text.
            Assert.True(SpinWait.SpinUntil(() => template.Status == DeviceScreenResource.AddDdTemplateStatusFail, TimeSpan.FromSeconds(30)), template.Status);
            Assert.Contains(logger.Entries, e => e.ExtendedProperties.ContainsKey("Exception"));
        }
    }
}
