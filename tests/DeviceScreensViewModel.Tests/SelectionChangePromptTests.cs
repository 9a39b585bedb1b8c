/*
 * Checks whether leaving a node during an edit asks the user, and whether the save services then
 * let a save go on. A scripted user on a real messenger answers every prompt with a fixed result
 * and counts the prompts. A node-less screen gets real save/cancel services wired to that
 * messenger. For one answer, the helper returns whether a save with a changed tag may proceed,
 * whether one with an unchanged tag may proceed, and how many prompts were shown.
 */
using Moq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    public class SelectionChangePromptTests
    {
        /// <summary>The user at the error handler's pop-up: answers each prompt with the given result.</summary>
        private sealed class User : IMessengerMember
        {
            private readonly UserInteractionResult answer;

            public User(UserInteractionResult answer)
            {
                this.answer = answer;
            }

            public int Prompts { get; private set; }

            /// <summary>
            /// Registering under the error handler's name lets prompts addressed to that member
            /// arrive here.
            /// </summary>
            public MessengerName MemberName => MessengerName.DeviceScreenErrorHandler;

            public IDeviceMessenger Messenger { get; set; }

            /// <summary>
            /// Messages other than prompts are ignored. The answer is written onto the message
            /// object, where the sender reads it once sending returns.
            /// </summary>
            public void Receive(MessageType type, object message)
            {
                if (message is PromptMessage prompt)
                {
                    Prompts++;
                    prompt.Result = answer;
                }
            }
        }

        /// <summary>A screen without nodes that is handed its save/cancel services.</summary>
        private sealed class Screen : EmptyDeviceScreenViewModel
        {
            public Screen(ILogger logger, IDeviceScreenErrorHandler errorHandler) : base(logger, errorHandler)
            {
            }

            /// <summary>
            /// The services are set after construction because the services take the screen as an
            /// argument and the screen then needs the services.
            /// </summary>
            public void Use(ISaveCancelServices services) => SaveCancelServices = services;
        }

        private static (bool TagChanged, bool TagKept, int Prompts) SelectAnotherNode(UserInteractionResult answer, bool editInProgress)
        {
            var logger = Mock.Of<ILogger>();
            var errorHandler = Mock.Of<IDeviceScreenErrorHandler>();
            var messenger = new DeviceMessenger();
            var user = new User(answer);
            messenger.Register(user);
            var screen = new Screen(logger, errorHandler) { Messenger = messenger };
            var services = new SaveCancelServices(logger, errorHandler, messenger, screen, screen, null);
            screen.Use(services);
            // Sets whether an edit is in progress before the selection changes.
            screen.Notify(editInProgress);

            screen.NotifySelectionChangedAsync().Wait();

            var handler = Mock.Of<IEditableNodeModelHandler>();
            // Both questions use the same services after the single selection change. Across the
            // whole sequence the user is prompted at most once.
            bool tagChanged = services.CanProceedWithSelectionChangeSaveOperation(new SaveChangesData(handler) { IsTagChanged = true }).Result;
            bool tagKept = services.CanProceedWithSelectionChangeSaveOperation(new SaveChangesData(handler)).Result;
            return (tagChanged, tagKept, user.Prompts);
        }

        [Fact]
        public void WhileEditing_TheUserIsAsked_AndOnlyYesLetsAChangedTagGoOn()
        {
            // A No blocks only the changed tag; the unchanged tag proceeds in every case shown.
            Assert.Equal((false, true, 1), SelectAnotherNode(UserInteractionResult.No, true));
            Assert.Equal((true, true, 1), SelectAnotherNode(UserInteractionResult.Yes, true));
        }

        [Fact]
        public void WithoutAnEdit_NobodyIsAsked_AndTheChangeGoesOn()
        {
            Assert.Equal((true, true, 0), SelectAnotherNode(UserInteractionResult.No, false));
        }
    }
}
