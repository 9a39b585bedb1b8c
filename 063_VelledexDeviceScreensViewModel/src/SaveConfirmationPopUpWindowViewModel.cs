/*
 * View model for a save-confirmation pop-up that adds a service-reason dropdown to the standard
 * device-screen pop-up. The caller supplies the dropdown items, and the view binds the user's
 * choice to SelectedServiceReason.
 */
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.ViewModel
{
    public class SaveConfirmationPopUpWindowViewModel : DeviceScreenPopUpWindowViewModel, ISaveCancelDeviceScreenPopUpResult
    {
        private List<string> serviceReasonDropdownItemsSource;
        private string selectedServiceReason;

        public List<string> ServiceReasonDropdownItemsSource
        {
            get
            {
                return serviceReasonDropdownItemsSource;
            }

            set
            {
                serviceReasonDropdownItemsSource = value;
                OnPropertyChanged("ServiceReasonDropdownItemsSource");
            }
        }

        public string SelectedServiceReason
        {
            get
            {
                return selectedServiceReason;
            }

            set
            {
                selectedServiceReason = value;
                OnPropertyChanged("SelectedServiceReason");
            }
        }
        
        /// <summary>
        /// All arguments except the dropdown list go straight to the base pop-up constructor.
        /// </summary>
        public SaveConfirmationPopUpWindowViewModel(string windowTitle, string messageTitle, string message, PopoUpMessageSeverity severity, PopUpMessageButton buttons, string messageDetails, bool showMessageCheckbox, List<string> dropDownItemsList) :
            base(windowTitle, messageTitle, message, severity, buttons, messageDetails, showMessageCheckbox)
        {
            // Sets the field rather than the property, so no change notification fires during
            // construction. The caller's list reference is kept, not copied. SelectedServiceReason
            // stays null until something sets it.
            this.serviceReasonDropdownItemsSource = dropDownItemsList;
        }
    }
}
