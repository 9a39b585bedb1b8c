/*
 * Defines the callbacks an implementer must provide: one that receives state updates and seven
 * that receive requests for info, acknowledgement, delay, selection, parameter input, local input
 * and uid, each taking its own specifier type.
 */
namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public interface IActionRequestCallback
    {
        void UpdateState(UpdateStateSpecifer specifier);
        void InfoRequest(InfoRequestSpecifier specifier);
        void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier);
        void DelayRequest(DelayRequestSpecifier specifier);
        void SelectionRequest(SelectionRequestSpecifier specifier);
        void InputParameterRequest(InputParameterRequestSpecifier specifier);
        void InputLocalRequest(InputLocalRequestSpecifier specifier);
        void UidRequest(UidRequestSpecifier specifier);
    }
}
