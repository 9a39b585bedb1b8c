using System.Linq;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Interface all action and the application response with the action configure specifier.
    /// </summary>
    public interface IActionConfigureCallback
    {
        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display the an updated state specified in the corresponding action response.
        /// </summary>
        /// <param name="specifier">State specifier for the application to update.</param>
        void UpdateState(UpdateStateConfigureSpecifer specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display the an information message specified in the corresponding action response.
        /// </summary>
        /// <param name="specifier">Information message specifier for the application to display.</param>
        void InfoRequest(InfoRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display the an acknowledgement message from the user.
        /// </summary>
        /// <param name="specifier">Information acknowledgement message specifier for the application to display and give user a chance to cancel.</param>
        void AcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display an options for the user specified in the corresponding action response.
        /// </summary>
        /// <param name="specifier">Selection options specifier for the application to display.</param>
        void SelectionRequest(SelectionRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to get an UID from the user.
        /// </summary>
        /// <param name="specifier">UID entry specifier for the application to display.</param>
        void UidRequest(UidRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display multiples parameters to the user and input corresponding value specified in the corresponding specifier.
        /// </summary>
        /// <param name="specifier">Parameter input specifier for the application to display, and to provide corresponding value to the action with that parameter response.</param>
        void ParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display single parameter to the user and input corresponding value specified in the corresponding specifier.
        /// </summary>
        /// <param name="specifier">Input specifier for the application to display, and to provide corresponding value to the action with that parameter response.</param>
        void InputRequest(InputRequestConfigureSpecifier specifier);

        /// <summary>
        /// The ConfigurationManager calls this method on the host application when an action requests
        /// the application to display delay message to the user.
        /// </summary>
        /// <param name="specifier">Delay message specifier for the application to display.</param>
        void DelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier);
    }
}
