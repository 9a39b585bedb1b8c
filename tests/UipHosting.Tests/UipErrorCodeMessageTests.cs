using System;
using System.Collections.Generic;
using System.Linq;
using InformationModelActivities.Tests;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Xunit;

namespace UipHosting.Tests
{
    /// <summary>
    /// The UIP renderer's error texts (055): the message service the shell and the action panel turn UIP error codes
    /// into text with, from the renderer's resources.
    /// </summary>
    public class UipErrorCodeMessageTests
    {
        [Fact]
        public void EachErrorCodeGivesItsTextAndAnUnregisteredCodeTheUnknownErrorText()
        {
            var expected = new Dictionary<UipErrorCodes, string>
            {
                [UipErrorCodes.FailedToOpenDtmUi] = "Failed to open UIP window. Reason: {0}",
                [UipErrorCodes.FailedToOpenDtmUiModal] = "Failed to open UIP dialog. Reason: {0}",
                [UipErrorCodes.InvalidUipPath] = "The UIP could not be loaded because its path is invalid.",
                [UipErrorCodes.UipFileDoesNotExist] = "Failed to load UIP. Reason: UIP file does not exist.",
                [UipErrorCodes.FailedToInitializeUip] = "Failed to initialize the UIP.",
                [UipErrorCodes.UipControlIsNotValid] = "The UIP control is empty or invalid.",
                [UipErrorCodes.FailedToLoadUipFileAssembly] = "Unable to load the UIP assembly.",
                [UipErrorCodes.UipReflectionError] = "Unable to find required types or methods in the UIP.",
                [UipErrorCodes.FailedToCloseDtmUi] = "Failed to close UIP window. Reason: UIP closing progress aborted.",
                [UipErrorCodes.ErrorExecutingCloseAction] = "Failed to close UIP window. Reason: UIP closing progress aborted.",
                [UipErrorCodes.ErrorExecutingApplyAction] = "Error occured while invoking ApplyMethod() in UIP.",
                [UipErrorCodes.ErrorExecutingOkAction] = "Error occured while invoking OkMethod() in UIP.",
                [UipErrorCodes.ErrorExecutingHelpAction] = "Error occured while invoking HelpMethod() in UIP.",
                [UipErrorCodes.ErrorExecutingUipCustomAction] = "Error occured while invoking custom action({0}) in UIP.\n{1}",
            };
            var logger = new RecordingLogger();
            var service = new UipErrorCodeMessageService(logger);

            foreach (UipErrorCodes code in Enum.GetValues(typeof(UipErrorCodes)).Cast<UipErrorCodes>().Distinct())
            {
                string text = service.GetErrorMessage(code);
                Assert.True(expected.TryGetValue(code, out var want) ? want == text.Replace("\r\n", "\n") : text == "Unknown error.",
                    code + " gave \"" + text + "\"");
            }

            // Registering is done once in the constructor: every code was taken (a code registered twice is logged as a
            // failure), and only the lookups of unregistered codes were logged.
            Assert.Equal(Enum.GetValues(typeof(UipErrorCodes)).Cast<UipErrorCodes>().Distinct().Count() - expected.Count, logger.Entries.Count);
        }
    }
}
