using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Messages
{
    /// <summary>
    /// Used to send the result messasge to the pop up window
    /// </summary>
    public class SaveResultPopUpMessage : PopUpMessage
    {
        /// <summary>
        /// Exit edit mode result view model.
        /// </summary>
        private readonly List<ExitEditModeResultWrapper> exitEditModeResults;

        public List<ExitEditModeResultWrapper> ExitEditModeResults
        {
            get
            {
                return exitEditModeResults;
            }
        }

        /// <summary>
        /// Message containing save operation result.
        /// </summary>
        /// <param name="exitEditModeResults">Exit edit mode results.</param>
        public SaveResultPopUpMessage(List<ExitEditModeResultWrapper> exitEditModeResults)
        {
            // Both null and empty input throw ArgumentNullException, so a result pop-up is never
            // built without at least one result to show.
            if (exitEditModeResults == null || exitEditModeResults.Count == 0)
            {
                throw new ArgumentNullException("exitEditModeResults");
            }
            else
            {
                // The caller's list is stored without copying, so later changes to that list
                // appear through ExitEditModeResults.
                this.exitEditModeResults = exitEditModeResults;
            }
        }
    }
}
