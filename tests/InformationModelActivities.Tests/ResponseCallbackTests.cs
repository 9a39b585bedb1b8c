/*
 * Exercises ResponseCallbackFactory with two doubles: Configuration records every answer it
 * receives, and Handler stands in for an action's response handler. The plain selection,
 * input-local and simple callbacks should convert each client response into the matching
 * configuration response type and pass it straight to Configuration. The action-bound selection
 * callback should go to Handler instead, passing the configuration callback, node, system id and
 * action id, and it returns Handler's status. Answers are checked by position, so the order of
 * calls is part of the test.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using Xunit;

namespace InformationModelActivities.Tests
{
    /// <summary>
    /// 131's ResponseCallbackFactory as the action managers use it: the client's answer to a prompt reaches the
    /// configuration's callback in the configuration's terms; a node-bound answer goes through the action's handler.
    /// </summary>
    public class ResponseCallbackTests
    {
        /// <summary>The configuration's side of a prompt: records each answer and completes it.</summary>
        private class Configuration : ISelectionResponseConfigureCallback, ISimpleActionResponseConfigureCallback, IInputResponseConfigureCallback
        {
            /// <summary>
            /// Answers are kept in call order; the test reads them at indexes 0, 1 and 2.
            /// </summary>
            public readonly List<object> Answers = new List<object>();

            /// <summary>
            /// Shared body of the three overloads. It records the response object as received and
            /// completes at once with Good status.
            /// </summary>
            private IAsyncResult Answer(object response, AsyncCallback callback, object state)
            {
                Answers.Add(response);
                var asyncResult = new AsyncResult<Status>(callback, state);
                asyncResult.SetAsCompleted(new Status(null, StatusType.Good, true), null, false);
                return asyncResult;
            }

            public IAsyncResult BeginRespondAction(SelectionConfigureResponse actionResponse, AsyncCallback callback, object state) => Answer(actionResponse, callback, state);
            public IAsyncResult BeginRespondAction(SimpleActionConfigureResponse actionResponse, AsyncCallback callback, object state) => Answer(actionResponse, callback, state);
            public IAsyncResult BeginRespondAction(InputConfigureResponse actionResponse, AsyncCallback callback, object state) => Answer(actionResponse, callback, state);
            /// <summary>
            /// One End method serves all three Begin overloads because they all return
            /// AsyncResult&lt;Status&gt;.
            /// </summary>
            public Status EndRespondAction(IAsyncResult ar) => ((AsyncResult<Status>)ar).EndInvoke();
        }

        /// <summary>An action's response handler: records what a node-bound callback hands it.</summary>
        private class Handler : IActionResponseHandler
        {
            /// <summary>
            /// The five arguments of the last selection response, in the order the test compares
            /// them.
            /// </summary>
            public object[] Selection;

            /// <summary>
            /// Answers Bad with DeviceBusy, which differs from Configuration's Good, so the test
            /// can tell which side produced the final status.
            /// </summary>
            public IAsyncResult BeginSelectionResponse(SelectionResponse response, ISelectionResponseConfigureCallback configureCallback, INode node, string systemId, ActionId actionId, AsyncCallback callback, object state)
            {
                Selection = new object[] { response, configureCallback, node, systemId, actionId };
                var asyncResult = new AsyncResult<Status>(callback, state);
                asyncResult.SetAsCompleted(new Status(StatusCodes.InformationModelStatus.DeviceBusy, StatusType.Bad, false), null, false);
                return asyncResult;
            }

            public Status EndSelectionConfiguration(IAsyncResult asyncResult) => ((AsyncResult<Status>)asyncResult).EndInvoke();
            /// <summary>
            /// Parameter input throws if reached.
            /// </summary>
            public IAsyncResult BeginParameterInputResponse(ParameterInputActionResponse response, IParameterInputActionResponseConfigureCallback configureCallback, INode node, string systemId, ActionId actionId, AsyncCallback callback, object state) => throw new NotSupportedException();
            public Status EndParameterInputConfiguration(IAsyncResult asyncResult) => throw new NotSupportedException();
        }

        [Fact]
        public void ClientAnswers_ReachTheConfigurationCallback_AndNodeBoundOnesGoThroughTheActionsHandler()
        {
            IResponseCallbackFactory factory = new ResponseCallbackFactory(new RecordingLogger());
            var configuration = new Configuration();

            var selection = factory.CreateSelectionCallback(configuration);
            // Index 2u with no abort should arrive as a SelectionConfigureResponse carrying both
            // values. The statuses of the input and simple calls below are not checked.
            Assert.True(selection.EndRespondAction(selection.BeginRespondAction(new SelectionResponse(AbortTypeEnum.None, 2u), null, null)).IsSuccessful);
            var input = factory.CreateInputLocalCallback(configuration);
            // 12.5f should arrive unchanged as an InputConfigureResponse's Value.
            input.EndRespondAction(input.BeginRespondAction(new InputLocalResponse(AbortTypeEnum.None, 12.5f), null, null));
            var simple = factory.CreateSimpleCallback(configuration);
            simple.EndRespondAction(simple.BeginRespondAction(new SimpleActionResponse(AbortTypeEnum.Abort), null, null));

            var selected = Assert.IsType<SelectionConfigureResponse>(configuration.Answers[0]);
            Assert.Equal(2u, selected.Index);
            Assert.Equal(AbortTypeEnum.None, selected.Abort);
            Assert.Equal(12.5f, Assert.IsType<InputConfigureResponse>(configuration.Answers[1]).Value);
            Assert.Equal(AbortTypeEnum.Abort, Assert.IsType<SimpleActionConfigureResponse>(configuration.Answers[2]).Abort);

            var handler = new Handler();
            var node = new PlainNode("Method");
            var action = new ActionId();
            var bound = factory.CreateSelectionCallbackForAction(configuration, handler, node, "PT-301", action);
            var answer = new SelectionResponse(AbortTypeEnum.Abort, 0u);
            // The bound callback hands the unchanged SelectionResponse to Handler. Configuration's
            // answer count stays at 3, and the returned status is Handler's DeviceBusy.
            var status = bound.EndRespondAction(bound.BeginRespondAction(answer, null, null));

            Assert.Equal(new object[] { answer, configuration, node, "PT-301", action }, handler.Selection);
            Assert.Equal(StatusCodes.InformationModelStatus.DeviceBusy, status.StatusData);
            Assert.Equal(3, configuration.Answers.Count);
        }
    }
}
