/*
 * A mutable message that extends CommonWindowMessage with four settable references: a view, a
 * parameter list renderer bootstrapper, and two save/cancel service objects kept apart as online
 * and offline. Each property is a plain get/set over its own backing field with no checks, so any
 * of them stays null until a sender assigns it, and readers must test for null before use.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    public class CriticalParametersWindowMessage : CommonWindowMessage
    {
        private IView view;

        public IView View
        {
            get
            {
                return view;
            }

            set
            {
                view = value;
            }
        }

        private IParameterListRenderererBootstrapper parameterListRenderererBootstrapper;

        public IParameterListRenderererBootstrapper ParameterListRenderererBootstrapper
        {
            get
            {
                return parameterListRenderererBootstrapper;
            }

            set
            {
                parameterListRenderererBootstrapper = value;
            }
        }

        /// <summary>
        /// Both service fields share one interface type, so only the property read decides which
        /// one a receiver gets, and nothing links the two.
        /// </summary>
        private ISaveCancelServices onlineSaveCancelServices;

        public ISaveCancelServices OnlineSaveCancelServices
        {
            get
            {
                return onlineSaveCancelServices;
            }

            set
            {
                onlineSaveCancelServices = value;
            }
        }

        private ISaveCancelServices offlineSaveCancelServices;

        public ISaveCancelServices OfflineSaveCancelServices
        {
            get
            {
                return offlineSaveCancelServices;
            }

            set
            {
                offlineSaveCancelServices = value;
            }
        }
    }
}
