/*
 * Extends CommonWindowMessage with a single settable view reference, which stays null until
 * assigned.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    public class DdTemplateWindowMessage : CommonWindowMessage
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
    }
}
