/*
 * Pairs a view with a transfer type. Both are set once by the constructor, without null checks,
 * and are read-only afterwards.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.TransferConfig
{
    public class TransferConfigViewSpecifier
    {
        public IView View
        {
            get;
            private set;
        }

        public TransferType TransferType
        {
            get;
            private set;
        }
        public TransferConfigViewSpecifier(IView view, TransferType transferType)
        {
            View = view;
            TransferType = transferType;
        }
    }
}
