/*
 * Abstract base for window messages that only carries values: the screen content, a layout format,
 * a parameter-change callback, a node model handler and renderer behavior, plus a success flag and
 * an exception for reporting the outcome. Every member is a plain get/set pair over a private
 * field, with no validation, defaults or logic linking them, so senders and receivers must agree
 * on which values they fill in.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceScreens.Common.Messages
{
    /// <summary>
    /// Being abstract, it is only created through derived message types, which inherit all seven
    /// properties unchanged.
    /// </summary>
    public abstract class CommonWindowMessage
    {
        private IContent deviceScreenViewModel;
        private LayoutFormat layoutFormat;
        private IParameterValueChangeNotificationCallback parameterChangeNotificationCallback;
        /// <summary>
        /// Defaults to false, so a message reports failure until a sender explicitly sets it to
        /// true.
        /// </summary>
        private bool isSuccessful;
        /// <summary>
        /// Stays null unless assigned; nothing here keeps it consistent with IsSuccessful, so the
        /// two are set independently.
        /// </summary>
        private Exception exception;
        private INodeModelHandler nodeModelHandler;
        private IRendererBehavior rendererBehavior;

        public IContent DeviceScreenViewModel
        {
            get
            {
                return deviceScreenViewModel;
            }
            set
            {
                deviceScreenViewModel = value;
            }
        }

        public LayoutFormat LayoutFormat
        {
            get
            {
                return layoutFormat;
            }
            set
            {
                layoutFormat = value;
            }
        }

        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback
        {
            get
            {
                return parameterChangeNotificationCallback;
            }
            set
            {
                parameterChangeNotificationCallback = value;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return isSuccessful;
            }
            set
            {
                isSuccessful = value;
            }
        }

        public Exception Exception
        {
            get
            {
                return exception;
            }
            set
            {
                exception = value;
            }
        }

        public INodeModelHandler NodeModelHandler
        {
            get
            {
                return nodeModelHandler;
            }
            set
            {
                nodeModelHandler = value;
            }
        }

        public IRendererBehavior RendererBehavior
        {
            get
            {
                return rendererBehavior;
            }
            set
            {
                rendererBehavior = value;
            }
        }
    }
}
