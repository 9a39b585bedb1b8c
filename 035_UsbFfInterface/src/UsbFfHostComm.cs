/*
 * Serves host-side Fieldbus requests (identify, read parameter, write parameter, fetch object
 * dictionary) against devices reported by a device monitor. The constructor subscribes to the
 * monitor's change event, and the add, remove and change handlers keep a dictionary from device ID
 * to physical device current, changing it under one lock object. HostInitialize seeds that
 * dictionary from the monitor's current devices and sets Initialized, which every request handler
 * checks first. Each handler finds the device by a host path, works on its FBAP VFD and sets a
 * completion state on the specifier it was given. Fieldbus errors whose message carries Class,
 * SubClass or Code values are parsed into the specifier and reported as complete, while other
 * failures become StatusExceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;
using Velledex.FoundationFieldbus;
using Host = Velledex.FoundationFieldbus.Host;

/// <summary>
/// The Host* overrides reject calls until HostInitialize has set Initialized, and HostShutdown
/// requires it to be set.
/// </summary>
public class UsbFfHostComm : FfHostCommBase
{
  /// <summary>
  /// These offsets are added to the resource block's directory index in HostIdentifyRequest; with a
  /// resource block at index 400 the three reads go to 410, 411 and 412.
  /// </summary>
  private const int RevisionLocation_MIP = 12;
  private const int DeviceTypeLocation_MIP = 11;
  private const int ManufacturerIdLocation_MIP = 10;
  private readonly IDeviceMonitor _deviceMonitor;
  private readonly ILogger _logger;
  /// <summary>
  /// Maps a device ID string to the monitor's device object, and every request uses the host path
  /// value as the key, so that value must equal the DeviceId the monitor reports. Changes to the
  /// map are made under _deviceMapLock.
  /// </summary>
  private readonly Dictionary<string, IPhysicalDevice> _deviceIdMap = new Dictionary<string, IPhysicalDevice>();
  private readonly object _deviceMapLock = new object();

  public UsbFfHostComm( IDeviceMonitor deviceMonitor, ILogger logger)
  {
    // deviceMonitor is used at once to subscribe, so it must be non-null.
    _deviceMonitor = deviceMonitor;
    _logger = logger;

    // Subscribing here lets change events arrive before HostInitialize seeds the map; both paths
    // check for an existing key before adding, so an ID seen twice is stored once.
    _deviceMonitor.DeviceChanged += OnLiveListChanged;
  }

  /// <summary>
  /// Update the device map when the live list changes.
  /// </summary>
  public void OnLiveListChanged(object pSender, DeviceChangedEventArgs deviceListChangedArgs)
  {
    // Any ChangeType other than these three is ignored.
    switch (deviceListChangedArgs.Change)
    {
      case ChangeType.DeviceAdded:
        Trace.TraceInformation("UsbFFHostcomm device added: " + deviceListChangedArgs.Device.DeviceId);
        OnDeviceAdded(deviceListChangedArgs.Device);
        break;

      case ChangeType.DeviceRemoved:
        Trace.TraceInformation("UsbFFHostcomm device removed: " + deviceListChangedArgs.Device.DeviceId);
        OnDeviceRemoved(deviceListChangedArgs.Device);
        break;

      case ChangeType.DeviceChanged:
        Trace.TraceInformation("UsbFFHostcomm device changed: " + deviceListChangedArgs.Device.DeviceId);
        // A changed device replaces the stored entry only when its ID is already mapped; an
        // unknown ID is not added.
        ReplaceDevice(deviceListChangedArgs.Device);
        break;
    }
  }

  /// <summary>
  /// Return a physical device for the given comm settings.
  /// </summary>
  /// <param name="commSettings">Comm settings identifying the device.</param>
  /// <returns>Physical device for the given comm string or null if not found.</returns>
  private Device GetDevice(CommSettingsResult commSettings)
  {
    Device physicalDevice = null;
    var id = "";
    bool foundPhysicalDevice;
    object hostPath;

    lock (_deviceMapLock)
    {
      // The comm settings must carry a HostPath entry, whose value becomes the map key.
      foundPhysicalDevice = commSettings.TryGetValue("HostPath", out hostPath);
    }
    try
    {
      if (foundPhysicalDevice == false)
      {
        // A missing HostPath is reported as an error status rather than as a null result.
        throw new StatusException(new Status(ServiceStatus.Restarting, StatusType.Error, false), "HostPath not in CommSettingsResult");
      }

      // If HostPath holds something other than a string, the cast throws and the general catch
      // wraps it; id is still empty at that point, so the message names no ID.
      id = (string)hostPath;

      // An empty or unmapped ID returns null, which every caller turns into an Error completion
      // state.
      if (string.IsNullOrEmpty(id) == false && _deviceIdMap.ContainsKey(id))
      {
        lock (_deviceMapLock)
        {
          // The cast throws if the mapped object is another IPhysicalDevice type, and the catch
          // below wraps that as a StatusException.
          physicalDevice = (Device)_deviceIdMap[id];
        }
      }
    }
    catch (StatusException)
    {
      // StatusException is rethrown unchanged so the missing-HostPath status is not wrapped a
      // second time.
      throw;
    }
    catch (Exception e)
    {
      throw new StatusException(new Status(ServiceStatus.Restarting, StatusType.Error, false), string.Format("Device ID {0} not in LiveList.", id), e);
    }
    return physicalDevice;
  }

  /// <summary>
  /// Return a physical device for the given device ID.
  /// </summary>
  /// <param name="deviceId">The device string to find.</param>
  /// <returns>Physical device for the given device ID.</returns>
  private Device GetDevice(string deviceId)
  {
    IPhysicalDevice physicalDevice;
    Device foundDevice = null;
    try
    {
      while (true)
      {
        lock (_deviceMapLock)
        {
          // Unlike the other overload, a mapped object that is not a Device yields null instead of
          // an exception, as does an unknown ID; a null deviceId makes TryGetValue throw, which
          // the catch turns into a StatusException.
          if (_deviceIdMap.TryGetValue(deviceId, out physicalDevice))
          {
            foundDevice = physicalDevice as Device;
          }
          break;
        }
      }
    }
    catch (Exception e)
    {
      var message = string.Format("Host path {0} not in LiveList.", deviceId);
      throw new StatusException(new Status(ServiceStatus.Restarting, StatusType.Error, false), message, e.InnerException);
    }
    return foundDevice;
  }

  //******************************************************************************
  // Method:  Initialize
  //
  // Description: Initializes the host interface.
  //
  // Parameters:
  //        hsiConfiguration - This structure provides information directly from
  //            the configuration screens.  It is up to the HostComm to interpret
  //                       all fields.
  //
  // Returns: N/A
  //
  //******************************************************************************
  protected override void HostInitialize(IHsiConfiguration hsiConfiguration)
  {
    if (null == hsiConfiguration)
    {
      throw new ArgumentNullException("hsiConfiguration");
    }

    // A second call does nothing, so the map is seeded once per initialization; HostShutdown
    // clears the flag again.
    if (Initialized)
    {
      return;
    }

    lock (_deviceMapLock)
    {
      // Nodes whose DeviceId is already present keep the first entry; unlike OnDeviceAdded, no
      // address, Host or Segment check is made here.
      foreach (var node in _deviceMonitor.EnumerateDevices())
      {
        if (_deviceIdMap.ContainsKey(node.DeviceId) == false)
        {
          _deviceIdMap.Add(node.DeviceId, node);
        }
      }
    }

    Initialized = true;
  }

  //******************************************************************************
  // Method: HostIdentifyRequest
  //  Implementation of the device.Identify method.
  //*****************************************************************************
  protected override void HostIdentifyRequest(FfIdentifyHostSpecifier ffIdentifyHostSpecifier)
  {
    // Initialization is checked before the argument, so an uninitialized call reports Starting
    // even when the specifier is null.
    if (Initialized == false)
    {
      throw new StatusException(new Status(ServiceStatus.Starting, StatusType.Error, false));
    }

    if (null == ffIdentifyHostSpecifier)
    {
      throw new ArgumentNullException("ffIdentifyHostSpecifier");
    }

    try
    {
      Device device = null;
      // This request carries the host path directly, so the string overload is used instead of the
      // comm settings lookup.
      device = GetDevice(ffIdentifyHostSpecifier.FfIdentifyDeviceSpecifier.HostPath);
      if (device != null)
      {

        Vfd vfd = device.FbapVfd;
        int directoryIndex = 0;
        bool foundResourceBlock = false;

        // Get the Resource Block object number from the VFD's children.
        foreach (Node child in vfd.Children)
        {
          var block = child as Block;
          if (block != null && block.IsResourceBlock())
          {
            directoryIndex = block.DirectoryIndex;
            foundResourceBlock = true;
            break;
          }
        }

        if (foundResourceBlock == true)
        {
          // Each read uses the resource block's directory index plus one of the fixed offsets
          // declared above.
          byte[] manufacturerIdSection = vfd.ReadFromIndex(directoryIndex + ManufacturerIdLocation_MIP);
          byte[] deviceTypeSection = vfd.ReadFromIndex(directoryIndex + DeviceTypeLocation_MIP);
          byte[] deviceRevSection = vfd.ReadFromIndex(directoryIndex + RevisionLocation_MIP);
          // The first four bytes are read as an integer and swapped from network (big-endian) to
          // host order; on a little-endian host the bytes 00 00 01 02 give 0x00000102. Fewer than
          // four bytes make BitConverter throw.
          ffIdentifyHostSpecifier.ManufacturerId = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(manufacturerIdSection, 0));
          // The device type uses two bytes the same way, so 01 0A gives 0x010A; the revision is
          // the first byte as it stands.
          ffIdentifyHostSpecifier.DeviceType = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(deviceTypeSection, 0));
          ffIdentifyHostSpecifier.DeviceRev = deviceRevSection[0];

          ffIdentifyHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
        }
        else
        {
          var errorMessage = string.Format("Unable to detect resource block while identifying device {0}", ffIdentifyHostSpecifier.FfIdentifyDeviceSpecifier.HostPath);
          // A device without a resource block raises an error status instead of setting an Error
          // completion state.
          throw new StatusException(new Status(ServiceStatus.Running, StatusType.Error, false), errorMessage);
        }
      }
      else
      {
        // An unmapped host path only marks the request as failed; no exception is raised.
        ffIdentifyHostSpecifier.FfCompletionState = HsiRequestCompletion.Error;
      }
    }
    catch (StatusException)
    {
      // StatusException passes through so the resource block message survives; other failures,
      // such as short buffers or VFD read errors, are wrapped with a Running status.
      throw;
    }
    catch (Exception e)
    {
      var message = string.Format("An exception occurred while trying to identify {0}", ffIdentifyHostSpecifier.FfIdentifyDeviceSpecifier.HostPath);
      throw new StatusException(new Status(ServiceStatus.Running, StatusType.Error, false), message, e);
    }
  }

  //******************************************************************************
  // Method: HostReadParamRequest
  //  Implementation of the device.ReadParam service
  //*****************************************************************************
  protected override void HostReadParamRequest(FfHostSpecifier ffHostSpecifier)
  {
    if (Initialized == false)
    {
      throw new StatusException(new Status(ServiceStatus.Starting, StatusType.Error, false));
    }

    if (null == ffHostSpecifier)
    {
      throw new ArgumentNullException("ffHostSpecifier");
    }

    Device device = null;
    try
    {
      // The device is found through the HostPath entry of the request's comm settings.
      device = GetDevice(ffHostSpecifier.DeviceCommSettings);
      if (device != null)
      {
        var readParam = (FfReadParamRequest)ffHostSpecifier.FfRequest;

        LogReadRequest(readParam);
        // ObjectIndex and SubIndex are cast to int for the VFD read, and the returned bytes become
        // the response as they are.
        var data = device.FbapVfd.ReadFromIndex((int)readParam.ObjectIndex, (int)readParam.SubIndex);
        ffHostSpecifier.ResponseBytes = data;

        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;

        // LogReadReply skips a null buffer, so an empty reply is not logged.
        LogReadReply(data);
      }
      else
      {
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Error;
      }
    }
    catch (FieldbusException e)
    {
      // When the Fieldbus message carries Class, SubClass or Code values, they are copied to the
      // specifier and the request still counts as Complete, so the caller receives the device's
      // error codes instead of an exception.
      if (CheckIfFieldbusErrorHasAdditionalInfo(e.Message, ffHostSpecifier))
      {
        LogErrorCodes("Read", ffHostSpecifier);
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
      }
      else
      {
        var message = "An exception occurred while trying to read a parameter from the device ";
        if (device != null)
        {
          message += device.DeviceId;
        }

        _logger.Log(new LogEntry(message + e.Message, new List<String> { "General", "FF USB Modem" }, TraceEventType.Error));
        // Other Fieldbus errors are logged and rethrown with a Stopping status. Exceptions that
        // are not FieldbusException, including a failed cast of FfRequest or a StatusException
        // from GetDevice, are not caught here.
        throw new StatusException(new Status(ServiceStatus.Stopping, StatusType.Error, false), message, e);
      }
    }
  }

  private void LogReadReply(byte[] data)
  {
    if (_logger != null && data != null)
    {
      // The header is followed directly by the hex dump, giving text such as "ReadReply Length
      // 3:0a 1b 2c".
      var logMessage = String.Format("ReadReply Length {0}:", data.Length);
      _logger.Log(new LogEntry(logMessage + PrintByteBuffer(data, (UInt32)data.Length), new List<String> { "General", "FF USB Modem" }, TraceEventType.Information));
    }
  }

  private void LogReadRequest(FfReadParamRequest pRequest)
  {
    if (_logger != null)
    {
      string requestLogMsg = string.Format("ReadObject {0}, SubIndex {1}:", pRequest.ObjectIndex, pRequest.SubIndex);
      // RequestData may be null for a read, and then a note takes the place of the hex dump.
      if (pRequest.RequestData != null)
      {
        _logger.Log(new LogEntry(requestLogMsg + PrintByteBuffer(pRequest.RequestData, (UInt32)pRequest.RequestData.Length), new List<String> { "General", "FF USB Modem" }, TraceEventType.Information));
      }
      else
      {
        _logger.Log(new LogEntry(requestLogMsg + "Request data is null", new List<String> { "General", "FF USB Modem" }, TraceEventType.Information));
      }
    }
  }
  //******************************************************************************
  // Method:
  //  HostWriteParamRequest
  //
  // Description: Implementation of the device.WriteParam method.
  //
  //*****************************************************************************
  protected override void HostWriteParamRequest(FfHostSpecifier ffHostSpecifier)
  {
    if (Initialized == false)
    {
      throw new StatusException(new Status(ServiceStatus.Starting, StatusType.Error, false));
    }

    if (null == ffHostSpecifier)
    {
      throw new ArgumentNullException("ffHostSpecifier");
    }

    Device device = null;
    try
    {
      // The request is cast before the device lookup, so a request of another type throws
      // InvalidCastException, which the FieldbusException catch does not handle.
      var writeParam = (FfWriteParamRequest)ffHostSpecifier.FfRequest;

      device = GetDevice(ffHostSpecifier.DeviceCommSettings);

      if (device != null)
      {
        Vfd vfd = device.FbapVfd;
        LogWriteRequest(writeParam);
        {
          // Completion is set to Complete only when WriteToIndex returns without throwing.
          vfd.WriteToIndex((int)writeParam.ObjectIndex, (int)writeParam.SubIndex, writeParam.RequestData);
          ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
          _logger.Log(new LogEntry("Write Request Success", new List<String> { "General", "FF USB Modem" }, TraceEventType.Information));
        }
      }
      else
      {
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Error;
      }
    }
    catch (FieldbusException e)
    {
      // Error details are handled as in HostReadParamRequest, except that an unparsed error is
      // rethrown with a Stopped status.
      if (CheckIfFieldbusErrorHasAdditionalInfo(e.Message, ffHostSpecifier))
      {
        LogErrorCodes("Write", ffHostSpecifier);
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
      }
      else
      {
        var message = "An exception occurred while trying to write a parameter to the device ";
        if (device != null)
        {
          message += device.DeviceId;
        }

        _logger.Log(new LogEntry(message + e.Message, new List<String> { "General", "FF USB Modem" }, TraceEventType.Error));
        throw new StatusException(new Status(ServiceStatus.Stopped, StatusType.Error, false), message, e);
      }
    }
  }

  private void LogWriteRequest(FfWriteParamRequest pRequest)
  {
    if (_logger != null)
    {
      // RequestData must be non-null here, since its length goes into both the header and the hex
      // dump.
      string requestLogMsg = string.Format("WriteObject {0}, SubIndex {1}, Length {2}:", pRequest.ObjectIndex, pRequest.SubIndex, pRequest.RequestData.Length);
      _logger.Log(new LogEntry(requestLogMsg + PrintByteBuffer(pRequest.RequestData, (UInt32)pRequest.RequestData.Length), new List<String> { "General", "FF USB Modem" }, TraceEventType.Information));
    }
  }

  private void LogErrorCodes(string errorString, FfHostSpecifier ffHostSpecifier)
  {
    if (null != _logger)
    {
      // Runs after CheckIfFieldbusErrorHasAdditionalInfo has filled ErrorClass and ErrorCode, but
      // before the state is set to Complete, so the logged state is whatever the specifier held at
      // that moment.
      string logString = string.Format("{0} Error: completion state {1}  completion class: {2} completion code: {3}", errorString, ffHostSpecifier.FfCompletionState, ffHostSpecifier.ErrorClass, ffHostSpecifier.ErrorCode);
      _logger.Log(new LogEntry(logString, new List<string> { "General", "FF USB Modem" }, TraceEventType.Error));
    }
  }

  //******************************************************************************
  // Method: HostGetOdRequest
  //  Implementation of the device.GetOd service
  //*****************************************************************************
  protected override void HostGetOdRequest(FfHostSpecifier ffHostSpecifier)
  {
    if (Initialized == false)
    {
      throw new StatusException(new Status(ServiceStatus.Starting, StatusType.Error, false));
    }

    if (null == ffHostSpecifier)
    {
      throw new ArgumentNullException("ffHostSpecifier");
    }

    Device device = null;
    try
    {
      device = GetDevice(ffHostSpecifier.DeviceCommSettings);
      if (device != null)
      {
        // GetOd1 is called with the fixed arguments 0, true and false, and its returned bytes
        // become the response.
        var data = device.FbapVfd.GetOd1(0, true, false);
        ffHostSpecifier.ResponseBytes = data;
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
      }
      else
      {
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Error;
      }
    }
    catch (FieldbusException e)
    {
      // Error details are parsed as in read and write but not logged, and an unparsed error is
      // rethrown with a Faulted status.
      if (CheckIfFieldbusErrorHasAdditionalInfo(e.Message, ffHostSpecifier))
      {
        ffHostSpecifier.FfCompletionState = HsiRequestCompletion.Complete;
      }
      else
      {
        var message = "An exception occurred attempting getting the object dictionary from the device ";
        if (device != null)
        {
          message += device.DeviceId;
        }

        throw new StatusException(new Status(ServiceStatus.Faulted, StatusType.Error, false), message, e);
      }
    }
  }

  //******************************************************************************
  // Method:  HostShutdown
  //
  // Description: Shuts down the host interface.
  //
  // Returns: N/A
  //
  //******************************************************************************
  protected override void HostShutdown()
  {
    // Shutting down before initialization throws instead of being ignored.
    if (Initialized == false)
    {
      throw new StatusException(new Status(ServiceStatus.Starting, StatusType.Error, false), "The USB FF Interface was never initialized.");
    }

    // The subscription is made only in the constructor, so after this the map no longer follows
    // monitor changes, even if HostInitialize runs again; the map itself is kept.
    _deviceMonitor.DeviceChanged -= OnLiveListChanged;
    _deviceMonitor.Stop();

    Initialized = false;
  }

  /// <summary>
  /// Add a device to the FF Presentation layer.
  /// </summary>
  /// <param name="pDeviceInfo"> valid physical device to add to our list.</param>
  public void OnDeviceAdded(object pDeviceInfo)
  {
    lock (_deviceMapLock)
    {
      var addDevice = pDeviceInfo as IPhysicalDevice;

      // Devices whose address is 0 are never mapped.
      if (addDevice == null || addDevice.Address == 0)
      {
        return;
      }

      try
      {
        // Host and Segment objects are left out; other devices are added only if their ID is not
        // yet mapped, so a repeated add keeps the first object.
        var host = addDevice as Host;
        var segment = addDevice as Segment;

        lock (_deviceMapLock)
        {
          if (host == null && segment == null && !_deviceIdMap.ContainsKey(addDevice.DeviceId))
          {
            _deviceIdMap.Add(addDevice.DeviceId, addDevice);
          }
        }
      }
      catch
      {
        // ignored
      }
    }
  }

  /// <summary>
  /// Remove a device from the FF Presentation layer.
  /// </summary>
  /// <param name="pDeviceInfo"> valid physical device to remove from our list.</param>
  public void OnDeviceRemoved(object pDeviceInfo)
  {
    lock (_deviceMapLock)
    {
      var removeDevice = pDeviceInfo as IPhysicalDevice;

      // A null or empty DeviceId is ignored, and removing an ID that is not mapped changes
      // nothing.
      if (removeDevice == null || string.IsNullOrEmpty(removeDevice.DeviceId))
      {
        return;
      }

      try
      {
        lock (_deviceMapLock)
        {
          if (_deviceIdMap.ContainsKey(removeDevice.DeviceId))
          {
            _deviceIdMap.Remove(removeDevice.DeviceId);
          }
        }
      }
      catch
      {
        // ignored
      }
    }
  }

  /// <summary>
  /// Update a device from the FF Presentation layer.
  /// </summary>
  /// <param name="pDeviceInfo"> valid physical device to update from our list.</param>
  public void ReplaceDevice(object pDeviceInfo)
  {
    lock (_deviceMapLock)
    {
      var updateDevice = pDeviceInfo as IPhysicalDevice;

      if (updateDevice == null || string.IsNullOrEmpty(updateDevice.DeviceId))
      {
        return;
      }

      try
      {
        lock (_deviceMapLock)
        {
          // Remove followed by Add swaps in the new object under the same key. An unmapped ID
          // stays unmapped, and no address, Host or Segment check is made.
          if (_deviceIdMap.ContainsKey(updateDevice.DeviceId))
          {
            _deviceIdMap.Remove(updateDevice.DeviceId);

            _deviceIdMap.Add(updateDevice.DeviceId, updateDevice);
          }
        }
      }
      catch
      {
        // ignored
      }
    }
  }

  /// <summary>
  /// Returns a formatted string of the content of a buffer.
  /// </summary>
  private String PrintByteBuffer(byte[] pBuffer, uint pBufferLen)
  {
    var bufferStr = new StringBuilder();
    // pBufferLen must not exceed the array length or the index throws; every caller passes the
    // array's own length.
    for (uint byteCounter = 0; byteCounter < pBufferLen; byteCounter++)
    {
      // Each byte becomes two lowercase hex digits and a space, so {10, 255} gives "0a ff ", which
      // TrimEnd turns into "0a ff".
      bufferStr.AppendFormat("{0:x2} ", pBuffer[byteCounter]);
    }

    return bufferStr.ToString().TrimEnd();
  }

  private bool CheckIfFieldbusErrorHasAdditionalInfo(String pExceptionMessage, FfHostSpecifier pHostSpecifier)
  {
    bool returnValue = false;
    // Splitting on spaces, periods, commas and colons turns a message such as "Class: 5, SubClass:
    // 3, Code: 0." into the tokens Class, 5, SubClass, 3, Code and 0.
    string[] splitArray = pExceptionMessage.Split(new Char[] { ' ', '.', ',', ':' }, StringSplitOptions.RemoveEmptyEntries);

    // The loop stops one token short of the end so that each keyword has a following token; a
    // keyword in the last position is ignored.
    for (var counter = 0; counter < splitArray.Length - 1; counter++)
    {
      if (splitArray[counter] == ("Class"))
      {
        // Convert.ToByte throws when the next token is not a number from 0 to 255, and that
        // exception leaves the catch block that called this method.
        pHostSpecifier.ErrorClass = Convert.ToByte(splitArray[counter + 1]);
        returnValue = true;
      }

      // SubClass fills ErrorCode and Code fills AddCode; if a keyword appears again, its later
      // value overwrites the earlier one.
      if (splitArray[counter] == ("SubClass"))
      {
        pHostSpecifier.ErrorCode = Convert.ToByte(splitArray[counter + 1]);
        returnValue = true;
      }

      if (splitArray[counter] == ("Code"))
      {
        pHostSpecifier.AddCode = Convert.ToByte(splitArray[counter + 1]);
        returnValue = true;
      }
    }

    // The result is true if any of the three keywords was followed by a parsed value.
    return returnValue;
  }
}
