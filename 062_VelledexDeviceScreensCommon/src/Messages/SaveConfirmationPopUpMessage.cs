/*
 * Extends PopUpMessage with a list of service reasons to choose from, the reason chosen, and a
 * warning flag. The constructor fills the list with five fixed choices, while the chosen reason
 * starts null and the flag starts false until a sender sets them.
 */
using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Messages
{
    public class SaveConfirmationPopUpMessage : PopUpMessage
    {
        private List<String> serviceReasonList;

        public List<String> ServiceReasonList
        {
            get
            {
                return serviceReasonList;
            }

            set
            {
                serviceReasonList = value;
            }
        }

        private String selectedServiceReason;

        public String SelectedServiceReason
        {
            get
            {
                return selectedServiceReason;
            }

            set
            {
                selectedServiceReason = value;
            }
        }

        private bool shouldShowWarning;

        public bool ShouldShowWarning
        {
            get
            {
                return shouldShowWarning;
            }

            set
            {
                shouldShowWarning = value;
            }
        }

        /// <summary>
        /// Message to show confirmation prompt.
        /// </summary>
        public SaveConfirmationPopUpMessage()
        {
            // The setter replaces the whole list, so a sender may swap out these defaults, and
            // SelectedServiceReason is never checked against the list.
            this.ServiceReasonList = new List<string>  { "Routine Service", "New Installation", "Planned Shutdown", "Problem Report", "Not Given" };
        }
    }
}
