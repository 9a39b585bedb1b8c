/*
 * Partial CommunicationBridge code that passes connect, initialize and shutdown straight through
 * to commServer and returns its result unchanged. It also turns the XML result of the FDI Scan()
 * method into a container hierarchy item with one identified-device child per ConnectionPoint
 * element. A small context class holds a completed server call together with its request, so that
 * its output arguments can be handed back to the bridge.
 */
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
   using Communication.Hsi.GenericHsiInterface.OPCUAClientWrapper;
   using Communication.Hsi.Hierarchy;
   using Velledex.CCS.Communication.Interfaces;
   using System.Collections.Concurrent;
   using System.Collections.Generic;
   using System.Xml;
   using System.Threading.Tasks;
   using System;
   using System.Diagnostics;
   using System.Linq;
   using System.Runtime.CompilerServices;
   using System.Text;

   using Velledex.CCS.Common.Data;
   using Velledex.CCS.Common.Logging.Interfaces;
   using Velledex.CCS.Common.Status;
   using Velledex.CCS.Communication.Hsi.Interfaces;
   using Opc.Ua;

   using ILogger = Velledex.CCS.Common.Logging.Interfaces.ILogger;

   /// <summary>
   /// Wrapper class for accessing OPCUA interfaces
   /// </summary>
   public partial class CommunicationBridge
   {
      /// <summary>
      /// Connect to OPCUA Server
      /// </summary>
      /// <returns>`true` if connected to OPCUA Server</returns>

      private bool ConnectServer()
      {
         // The bridge adds no retry or state of its own; the result is exactly what commServer
         // reports.
         return commServer.ConnectOpcuaServer();
      }
      /// <summary>
      /// Initialize Communication Server
      /// </summary>
      /// <returns>The status of the initialization</returns>

      private Status InitializeServer()
      {
         return commServer.Initialize();
      }
      /// <summary>
      /// Shutdown Communication Server
      /// </summary>
      private void ShutdownServer()
      {
         commServer.Shutdown();
      }
      /// <summary>
      /// Builds the hierarchy items of the Modbus devices found by the FDI method Scan().
      /// </summary>
      /// <returns>
      /// The hierarchy item holding the found devices, or null if there is no scan result.
      /// </returns>
      protected HierarchyItem? GetModbusDeviceHierarchyItems(XmlElement? xmlElement, string channelName)
      {
         _logger?.Log(new BridgeLogEntry(nameof(CommunicationBridge) + "::" + nameof(GetModbusDeviceHierarchyItems) + "(): (+)", "Communication Bridge",
            TraceEventType.Information));

         // A missing element means there is no scan result, so the caller gets null rather than an
         // empty container and must tell the two apart.
         if (xmlElement is null)
         {
            return null;
         }

         // Container only: each found device becomes a child of it, and its Children count is the
         // number logged at the end.
         HierarchyItem hierarchyItem = new IdentifiedDeviceHierarchyItem();

         // GetElementsByTagName searches every descendant, not only direct children, so nested
         // ConnectionPoint elements are picked up as well.
         foreach (XmlNode node in xmlElement.GetElementsByTagName("ConnectionPoint"))
         {
            // The Address attribute supplies both the device name and its host path, so a node
            // without attributes is only logged, not added.
            if (node.Attributes is not null)
            {
               ModbusDeviceInformation deviceInformation = new ModbusDeviceInformation();
               var identification = node["Identification"];
               if (identification is not null)
               {
                  deviceInformation.Manufacturer = identification.Attributes["Manufacturer"].Value;
                  deviceInformation.DeviceModel = identification.Attributes["DeviceModel"].Value;
                  deviceInformation.SerialNumber = identification.Attributes["SerialNumber"].Value;
                  deviceInformation.Tag = identification.Attributes["Tag"].Value;
                  // A revision that is not a plain integer within ushort range (0 to 65535), such
                  // as "A" or "70000", is stored as 0.
                  if (ushort.TryParse(identification.Attributes["DeviceRevision"].Value, out var revision))
                  {
                     deviceInformation.DeviceRevision = revision;
                  }
                  else
                  {
                     deviceInformation.DeviceRevision = 0;
                  }
               }
               else
               {
                  // Without an Identification child the device is still added, using placeholder
                  // text and revision 0.
                  deviceInformation.Manufacturer = "UNKNOWN";
                  deviceInformation.DeviceModel = "UNKNOWN";
                  deviceInformation.SerialNumber = "UNKNOWN";
                  deviceInformation.Tag = "UNKNOWN";
                  deviceInformation.DeviceRevision = 0;
               }

               // A code is set only when the text parses as an unsigned integer: Manufacturer "26"
               // gives 26, while "UNKNOWN" gives 0.
               deviceInformation.ManufacturerCode = uint.TryParse(deviceInformation.Manufacturer, out uint manufacturerCode) ? manufacturerCode : 0;
               deviceInformation.DeviceTypeCode = uint.TryParse(deviceInformation.DeviceModel, out uint deviceTypeCode) ? deviceTypeCode : 0;

               // Host path joins address and channel, so Address "3" on channel "COM1" gives
               // "3:COM1".
               var device = new IdentifiedDeviceHierarchyItem()
               {
                  Name = node.Attributes["Address"].Value,
                  HostPath = node.Attributes["Address"].Value + ":" + channelName,
                  DeviceInformation = deviceInformation
               };
               hierarchyItem.AddItem(device);

               // Used only for the verbose log entry below; it does not change the returned
               // hierarchy.
               StringBuilder? deviceDescription = new();
               deviceDescription.Append("FDI method Scan() found a Modbus device under channel " + channelName);
               deviceDescription.AppendLine("");
               deviceDescription.AppendLine("    Manufacturer: " + deviceInformation.Manufacturer);
               deviceDescription.AppendLine("    Device model: " + deviceInformation.DeviceModel);
               deviceDescription.AppendLine("    SerialNumber: " + deviceInformation.SerialNumber);
               deviceDescription.AppendLine("    Revision: " + deviceInformation.DeviceRevision.ToString());
               deviceDescription.AppendLine("    Tag: " + deviceInformation.Tag);
               deviceDescription.AppendLine("    Address: " + device.HostPath);

               _logger?.Log(new BridgeLogEntry(nameof(CommunicationBridge) + "::" + nameof(GetModbusDeviceHierarchyItems) + "(): " + deviceDescription,
                 TraceEventType.Verbose));
            }
            else
            {
               _logger?.Log(new BridgeLogEntry(nameof(CommunicationBridge) + "::" + nameof(GetModbusDeviceHierarchyItems) + "(): FDI method Scan() result has no attribute", "Communication Bridge",
                 TraceEventType.Verbose));
            }
         }

         // Zero when no ConnectionPoint elements were found or none had attributes.
         _logger?.Log(new BridgeLogEntry(nameof(CommunicationBridge) + "::" + nameof(GetModbusDeviceHierarchyItems) + "(): (-) FDI method Scan() found number of devices: " + hierarchyItem.Children.Count().ToString(), "Communication Bridge",
           TraceEventType.Information));

         return hierarchyItem;
      }

      /// <summary>
      /// Holds what Execute needs: the bridge to call, the completed call's event arguments and the
      /// request that started the call.
      /// </summary>
      private sealed class CallCompletedContext
      {
         public CommunicationBridge Bridge;
         public CallCompletedEventArgs ResultSource;
         public GpeHsiRequest Request;

         internal void Execute()
         {
            // OutputArguments must return a List<object> at run time for this cast to succeed; the
            // list and the originating request then go to HandleTransferCompleted.
            Bridge.HandleTransferCompleted(Request, (List<object>)ResultSource.OutputArguments());
         }
      }
   }
}
