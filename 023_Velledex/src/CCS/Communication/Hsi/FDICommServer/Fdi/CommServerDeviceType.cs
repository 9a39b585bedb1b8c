/*
 * Holds a device type's identifying details as public fields, with no behavior, defaults beyond
 * language ones, or validation.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
   public class CommServerDeviceType
   {
     public string SerialNumber;
     /// <summary>
     /// The only numeric field; the other revision values are kept as strings.
     /// </summary>
     public int RevisionCounter;
     public string Manufacturer;
     public string Model;
     public string DeviceManual;
     public string DeviceRevision;
     public string SoftwareRevision;
     public string HardwareRevision;
   }
}
