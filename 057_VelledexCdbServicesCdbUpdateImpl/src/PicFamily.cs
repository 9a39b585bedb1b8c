/*
 * Lists four PIC device families as a byte-sized enum; the flash loader refuses to extract hex
 * images for DS_PIC30_F.
 */
namespace Velledex.CdbServices.CdbUpdateImplementation
{
	public enum PicFamily : byte
	{
		DS_PIC30_F,
		DS_PIC33_F,
		PIC24_H,
		PIC24_F
	}
}
