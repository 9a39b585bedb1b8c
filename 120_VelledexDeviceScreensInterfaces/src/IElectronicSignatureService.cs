/*
 * Electronic signature support: the message text, whether to display it, help, and a dialog owned
 * by a WPF window.
 */
using System.Windows;

namespace Velledex.DeviceScreens.Interfaces
{
	public interface IElectronicSignatureService
	{
		string ESignatureMessage { get; }
		bool ShouldDisplayESignature();
		void ShowHelp();
		UserInteractionResult ShowESignatureDialog(IPopUpMessage popUpMessage, Window parentWindow);
	}
}
