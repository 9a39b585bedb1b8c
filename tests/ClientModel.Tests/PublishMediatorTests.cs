/*
 * Checks that the publish mediator drops a publish whose content equals the last content published
 * for the same subscription id. Trace: "<Menu>1</Menu>" for a publishes, and the same for a again
 * is dropped. The same content for b publishes, since each id keeps its own record, and
 * "<Menu>2</Menu>" for a publishes. Removing an id forgets its record, empty content is always
 * published, and ClientSettings(false) turns the check off.
 */
using DeviceHost;
using Xunit;

namespace ClientModel.Tests
{
    public class PublishMediatorTests
    {
        [Fact]
        public void UnchangedContentIsPublishedOncePerSubscription()
        {
            var mediator = new PublishMediatorFactory(new ClientSettings(true), new RecordingLogger()).GetPublishMediator();

            Assert.True(mediator.ShouldPublishContent("<Menu>1</Menu>", "a"));
            Assert.False(mediator.ShouldPublishContent("<Menu>1</Menu>", "a"));
            Assert.True(mediator.ShouldPublishContent("<Menu>1</Menu>", "b"));
            Assert.True(mediator.ShouldPublishContent("<Menu>2</Menu>", "a"));
        }

        [Fact]
        public void RemovedSubscriptionsEmptyContentAndTheSettingOffAlwaysPublish()
        {
            var logger = new RecordingLogger();
            var mediator = new PublishMediatorFactory(new ClientSettings(true), logger).GetPublishMediator();
            Assert.True(mediator.ShouldPublishContent("<Menu>1</Menu>", "a"));

            mediator.RemoveSubscriptionId("a");
            Assert.True(mediator.ShouldPublishContent("<Menu>1</Menu>", "a"));

            // Empty content is published and logged, and leaves the recorded content alone.
            Assert.True(mediator.ShouldPublishContent("", "a"));
            Assert.Single(logger.Entries);
            // The recorded content for a is still the first one, so repeating it is dropped.
            Assert.False(mediator.ShouldPublishContent("<Menu>1</Menu>", "a"));

            var unmediated = new PublishMediatorFactory(new ClientSettings(false), logger).GetPublishMediator();
            Assert.True(unmediated.ShouldPublishContent("<Menu>1</Menu>", "a"));
            Assert.True(unmediated.ShouldPublishContent("<Menu>1</Menu>", "a"));
        }
    }
}
