/*
 * Part of the level detector user control: it draws report page headers and footers onto
 * PdfSharpCore graphics, and it handles device traffic by cancelling reads, turning read results
 * into text, creating and removing data-change subscriptions, and converting typed strings into
 * FDI data values. Subscribe and UnsubscribeDynamic start asynchronous helper calls and pair each
 * start with PendingCallStarted and each callback with PendingCallCompleted. The shared
 * _pendingCalls counter therefore tracks outstanding calls, and once it reaches zero after a close
 * request, Close is queued on the dispatcher. Subscription ids and monitored item ids live in
 * arrays indexed by slot, shared by Subscribe, UnsubscribeDynamic and DataChangeCallbackDynamic.
 * Errors are shown by writing a module name and message into stsException.
 */
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm;
using Fdi.Dtm.Ui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using System.Text;
using System.Windows.Threading;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf.IO;

namespace Fdi.LevelDetector2140HUip
{
    /// <summary>
    /// All the exception classes are handled with handleException.
    ///</summary>
    public partial class ucLevelDetector2140H : UserControl, IDtmUiFunction
    {
        #region Download to PDF
        /// <summary>
        /// Sets the page header.
        /// </summary>
        /// <param name="pdfGraphics"></param>
        private void setPageHeader(XGraphics pdfGraphics)
        {
            // The 11pt bold font is used for the tag and the report label, and the 9pt regular
            // font for the title value and date row beneath them.
            XFont xThirdFont = new XFont("Arial", 11, XFontStyle.Bold);
            XFont xSecondFont = new XFont("Arial", 9, XFontStyle.Regular);
            XPen xBluePen = new XPen(PdfSharpCore.Drawing.XColor.FromArgb(255, 27, 60, 121), 2);
            // Coordinates are in points from the top-left of the page; the left column starts at
            // x=50 and the right column near x=460, with two baselines at y=30 and y=45.
            pdfGraphics.DrawString(tag.Text, xThirdFont, XBrushes.Black, 50, 30);
            pdfGraphics.DrawString(lblProofTestReport.Content.ToString(), xThirdFont, XBrushes.Black,
                                   465, 30);
            pdfGraphics.DrawString(lblProofTestReportTitleValue.Content.ToString(), xSecondFont, XBrushes.Black,
                                  50, 45);
            pdfGraphics.DrawString(lblParameterValue_dateTime_PTR.Content.ToString(), xSecondFont, XBrushes.Black,
                                   460, 45);
            // The 2-point rule at y=60 runs from x=50 to x=560 and separates the header from the
            // body, so page content should start below it.
            pdfGraphics.DrawLine(xBluePen, 50, 60, 560, 60);
        }

        /// <summary>
        /// This overload draws only the logo, stretched into a 79.15 by 33.2 point box whose
        /// top-left corner is at (480, 715) near the bottom right.
        /// </summary>
        private void setPageFooter(XGraphics pdfGraphics, XImage EMRlogo)
        {
            // Draw Footer
            pdfGraphics.DrawImage(EMRlogo, 480, 715, 79.15, 33.2);
        }

        /// <summary>
        /// Sets the page footer.
        /// </summary>
        /// <param name="pdfGraphics"></param>
        /// <param name="daldedorBlueBrush"></param>
        /// <param name="pgNum"></param>
        private void setPageFooter(XGraphics pdfGraphics, XBrush daldedorBlueBrush, int pgNum)
        {
            // The 8pt font is for the two notice lines and the 11pt font for the page number.
            XFont xFourthFont = new XFont("Arial", 8, XFontStyle.Regular);
            XFont xFirstFont = new XFont("Arial", 11, XFontStyle.Regular);
            // Draw Footer
            pdfGraphics.DrawString("Pelvato™ 2140 Level Detector - Vibrating Fork failure modes, effects and diagnostic analysis as well as SIL certificate can be found on",
                                  xFourthFont, XBrushes.Black, 50, 760);
            // The second notice line uses the caller's brush instead of black, and the page number
            // shares its baseline y=775 at x=550.
            pdfGraphics.DrawString("https://www.fork-detectors.example/catalog/2140-detector-vibrating-fork",
                                  xFourthFont, daldedorBlueBrush, 50, 775);
            pdfGraphics.DrawString(pgNum.ToString(), xFirstFont, XBrushes.Black, 550, 775);
        }
        #endregion

        #region methods
        /// <summary>
        /// Cancel all Read operations
        /// </summary>
        private void CancelAllRead()
        {          
            // A value of -1 means there is nothing to cancel, and it is reset to -1 afterwards, so
            // a repeated call does nothing until new reads set the index again.
            if (last_read_index >= 0)
            {
                // One helper, bound to this control's dispatcher and device access, is reused for
                // every cancellation in the loop.
                ReadHelper readHelper = new ReadHelper(this.Dispatcher, _deviceAccess);
                for (int i = 0; i < last_read_index; i++)
                {
                    // Each stored read id in _readId below last_read_index is passed to the
                    // helper.
                    readHelper.CancelRead(_readId[i]);
                }
                last_read_index = -1;
            }
        }

        /// <summary>
        /// CancelAllWrite
        /// </summary>
        private void CancelAllWrite()
        {
            // Only the write id text box is cleared; no device call is made.
            writeID.Text = string.Empty;
      }

        /// <summary>
        /// ReadResults
        /// </summary>
        /// <param name="readResultList"></param>
        /// <returns></returns>
        private string ReadResults(IEnumerable<ReadResult> readResultList)
        {
            // Only results with StatusCode.Good add text, so failed results are dropped silently
            // and a null or empty list yields an empty string.
            StringBuilder readResults = new StringBuilder();

            //display only success items in the list box  
            if (readResultList != null)
            {
                foreach (ReadResult result in readResultList)
                {
                    if (result.StatusCode == StatusCode.Good)
                    {
                        switch (result.Value.DataType)
                        {
                            case DataType.Index:
                                // Index results carry a List<DataValue>, and each element goes on
                                // its own line followed by the ¤ marker, e.g. elements 3 and 7
                                // give "3¤" and "7¤".
                                foreach (DataValue dv in (List<DataValue>)result.Value.Value)
                                {
                                    readResults.AppendLine(String.Format("{0}¤", dv.Value));
                                }
                                break;
                            case DataType.EnumeratedList:
                                // Enumerated results are shown by their display name text, not by
                                // a numeric value.
                                readResults.AppendLine(String.Format("{0}", ((EUInfo)result.Value.Value).DisplayName.Text));
                                break;
                            case DataType.Float:
                                // Floats are rounded to two decimals with the current culture,
                                // e.g. 12.345 becomes "12.35".
                                readResults.AppendLine(String.Format("{0:F2}", result.Value.Value));
                                break;
                            case DataType.DateTime:
                                // Only month, day and year are kept; the time of day is dropped.
                                readResults.AppendLine(string.Format("{0:MM/dd/yyyy}", result.Value.Value));
                                break;
                            default:
                                readResults.AppendLine(String.Format("{0}", result.Value.Value));
                                break;
                        }
                    }

                }
            }
            return readResults.ToString();
        }
       
        /// <summary>
        /// Unsubscribe dynamic
        /// </summary>
        /// <param name="lstBox">ListBox</param>
        /// <param name="lstIndex">int</param>
        private void UnsubscribeDynamic(ListBox lstBox, int lstIndex)
        {
            try
            {
                stsException.Content = string.Empty;
                // The list box's item count sets how many consecutive slots from lstIndex are
                // released, e.g. lstIndex 2 with 3 items releases slots 2, 3 and 4.
                for (int index = lstIndex; index < lstIndex + lstBox.Items.Count; index++)
                {
                    // A null slot has no live subscription and is skipped.
                    if (_subscriptionId[index] != null)
                    {
                        SubscriptionHelper subscriptionHelper = new SubscriptionHelper(this.Dispatcher, _deviceAccess);
                        // A for loop variable is shared by every closure, so the index is copied
                        // so that each callback clears the slot it was started for.
                        int slot = index;
                        subscriptionHelper.StartUnsubscribe(_subscriptionId[index],
                                                            _monitoredItemIds[index],
                                                            delegate (UnsubscribeResponse unsubscribeResponse)
                                                            {
                                                                //whether response has error or not,
                                                                //always delete the subscription id from the list
                                                                _subscriptionId[slot] = null;
                                                                // The monitored item list is cleared rather than
                                                                // replaced, so Subscribe reuses the same list object
                                                                // for that slot.
                                                                _monitoredItemIds[slot].Clear();

                                                                PendingCallCompleted();
                                                            });
                        // Each started unsubscribe raises the pending count by one, and its
                        // callback lowers it again.
                        PendingCallStarted();
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception here stops the loop; unsubscribes already started still complete
                // through their callbacks.
                HandleException("UnsubscribeDynamic", exception);
            }
        }

        /// <summary>
        /// Subscribes to the ValueChanged event of the specified list box item
        /// </summary>
        /// <param name="listBoxItem">The parameter list entry to subscribe to</param>
        /// <param name="attrType">Attribute Type</param>
        /// <param name="listBoxIndex">Index of the subscription slot</param>
        private void Subscribe(object listBoxItem, AttributeType attrType,
                               int listBoxIndex)
        {
            try
            {
                // A list item that is not a ParameterListEntry throws here, and the exception is
                // shown through the catch below.
                string nodePathToSubscribe = ((ParameterListEntry)listBoxItem).Path;

                SubscriptionHelper subscriptionHelper = new SubscriptionHelper(this.Dispatcher, _deviceAccess);
                // Subscribing has two stages: the subscription is created first, with change
                // notifications routed to DataChangeCallbackDynamic, and the monitored item is
                // added only inside its callback, once the subscription id exists.
                subscriptionHelper.StartCreateSubscription(5000,
                    new DataChangeCallback(DataChangeCallbackDynamic),
                    delegate (CreateSubscriptionResponse createSubscriptionResponse)
                    {
                        if (IsExceptionOccured(createSubscriptionResponse))
                        {
                            HandleException("Subscribe", createSubscriptionResponse);
                        }
                        else
                        {
                            // The id is stored before the item is added so that
                            // DataChangeCallbackDynamic can match incoming notifications to this
                            // slot.
                            _subscriptionId[listBoxIndex] = createSubscriptionResponse.SubscriptionId;

                            MonitoredItemSpecifier monitoredItemSpecifier;
                            monitoredItemSpecifier = CreateMonitoredItemSpecifier(nodePathToSubscribe, attrType);
                            FdiList<MonitoredItemSpecifier> monitoredItemSpecifierList =
                                                            new FdiList<MonitoredItemSpecifier> { monitoredItemSpecifier };
                            subscriptionHelper.StartSubscribe(_subscriptionId[listBoxIndex],
                                                              monitoredItemSpecifierList,
                                                              delegate (SubscribeResponse subscribeResponse)
                                                              {
                                                                  if (IsExceptionOccured(subscribeResponse))
                                                                  {
                                                                      HandleException("Subscribe", subscribeResponse);
                                                                  }
                                                                  else
                                                                  {
                                                                      // The slot's earlier monitored item ids are replaced
                                                                      // by those returned, and UnsubscribeDynamic later
                                                                      // passes them back to the helper.
                                                                      _monitoredItemIds[listBoxIndex].Clear();
                                                                      foreach (SubscribeResult subscribeResult in subscribeResponse.SubscribeResults)
                                                                      {
                                                                          _monitoredItemIds[listBoxIndex].Add(subscribeResult.MonitoredItemId);
                                                                      }
                                                                  }
                                                                  PendingCallCompleted();
                                                              });
                            // This counts the inner subscribe call; the PendingCallCompleted below
                            // balances only the create call, so the count stays above zero while
                            // the inner call is outstanding.
                            PendingCallStarted();
                        }
                        // This runs whether creation succeeded or failed and balances the
                        // PendingCallStarted that follows the outer call.
                        PendingCallCompleted();
                    });
                PendingCallStarted();
            }
            catch (Exception exception)
            {
                HandleException("Subscribe", exception);
            }
        }

        /// <summary>
        /// The call back event for the created subscription
        /// </summary>
        /// <param name="subscriptionId">Subscription Id</param>
        /// <param name="values">values</param>
        private void DataChangeCallbackDynamic(SubscriptionId subscriptionId, FdiList<ChangeNotificationData> values)
        {
            // Handling is queued on the dispatcher, so label updates run on the UI thread after
            // this callback has returned.
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                try
                {
                    foreach (ChangeNotificationData result in values)
                    {
                        // Only the listed good status codes update the display; all other codes
                        // are ignored.
                        switch (result.StatusCode)
                        {
                            case StatusCode.Good:
                            case StatusCode.GoodLocalOverride:
                            case StatusCode.GoodEdited:
                            case StatusCode.GoodPostActionFailed:
                            case StatusCode.GoodDependentValueChanged:
                                // Only the subscription in slot 0 drives the display here;
                                // notifications from other slots have no effect.
                                if (subscriptionId.Equals(_subscriptionId[0]))
                                {
                                    // While "Proof Test" is executing the label is left unchanged;
                                    // otherwise a value of 4 is shown as "4.00 mA".
                                    if(!executingMethod.Equals("Proof Test"))
                                        lblParameterValue_loopCurrent_proofTest.Content = string.Format("{0:F2}", result.Value.Value) + " mA";
                                }

                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    HandleException("DataChangeCallbackDynamic", exception);
                }
            }), null);
        }

        /// <summary>
        /// PendingCallStarted
        /// </summary>
        private void PendingCallStarted()
        {
            // Every asynchronous start must be matched by exactly one PendingCallCompleted, or a
            // pending close never fires.
            _pendingCalls++;
        }

        /// <summary>
        /// PendingCallCompleted
        /// </summary>
        private void PendingCallCompleted()
        {
            _pendingCalls--;
            // Close is queued only when a close has been requested and the last outstanding call
            // has finished; reaching zero without a close request does nothing.
            if (_pendingCalls == 0 && _closeAsyncResult != null)
            {
                this.Dispatcher.BeginInvoke(new Action(Close), null);
            }
        }

        /// <summary>
        /// Construct a MonitoredItemSpecifier
        /// </summary>
        /// <param name="nodePathToSubscribe">Node Path</param>
        /// <param name="attrType">Attribute Type</param>
        /// <returns>MonitoredItemSpecifier</returns>
        private static MonitoredItemSpecifier CreateMonitoredItemSpecifier(string nodePathToSubscribe, AttributeType attrType)
        {
            // The static isDevOnline flag is passed with the path when the node specifier is
            // built.
            var nodeSpecifierToSubscribe = new NodeSpecifier(nodePathToSubscribe, isDevOnline);
            // Every item gets client handle 1 and a requested sampling interval of 0.
            var monitoredItemSpecifier =
                                       new MonitoredItemSpecifier(nodeSpecifierToSubscribe, attrType,
                                                                  1 /* client handle, just put any number*/,
                                                                  0 /*requestedSamplingInterval*/);
            return monitoredItemSpecifier;
        }

        /// <summary>
        /// Handle exception
        /// </summary>
        /// <param name="moduleName">string</param>
        /// <param name="exception">Exception</param>
        private void HandleException(string moduleName, Exception exception, bool appendExceptionText = false)
        {
            // A null exception leaves the current status text unchanged.
            if (exception != null)
            {
                if (appendExceptionText)
                {
                    // With either flag value the label shows the module name, a colon and the
                    // exception message.
                    stsException.Content = moduleName + " : " + exception.Message;
                }
                else
                {
                    stsException.Content = moduleName + " : " + exception.Message;
                }
            }
        }

        /// <summary>
        /// Handle exception
        /// </summary>
        /// <param name="moduleName">string</param>
        /// <param name="response">Response</param>
        private void HandleException(string moduleName, Response response, bool appendExceptionText = false)
        {
            // When the response carries no exception, nothing is shown.
            HandleException(moduleName, response.Exception, appendExceptionText);
        }

        /// <summary>
        /// IsExceptionOccured
        /// </summary>
        /// <param name="response">Response</param>
        /// <returns>true/false</returns>
        private bool IsExceptionOccured(Response response)
        {
            // The result is true exactly when the response carries an exception.
            return (response.Exception != null) ? true : false;
        }

        /// <summary>
        /// Convert to FDIDataValue
        /// </summary>
        /// <param name="stringValue">string</param>
        /// <param name="writeType">string</param>
        /// <returns></returns>
        private Fdi.DataTypes.DataValue ConvertToFdiDataValue(string stringValue, string writeType)
        {
            // The value stays null when parsing fails or the type name is unknown, so callers must
            // check for null rather than catch an exception.
            Fdi.DataTypes.DataValue writeValue = null;
            try
            {
                // Type names are matched exactly and case-sensitively, so "int32" falls to the
                // default case.
                switch (writeType)
                {
                    case "Boolean":
                        // Convert.ToBoolean accepts "true" or "false" in any letter case; a null
                        // string gives false, and a string such as "1" throws and leads to null.
                        Boolean boolValue = Convert.ToBoolean(stringValue);
                        writeValue = new Fdi.DataTypes.BooleanValue(boolValue);
                        break;
                    case "String":
                        writeValue = new Fdi.DataTypes.StringValue(stringValue);
                        break;
                    case "Int8":
                        SByte int8Value = Convert.ToSByte(stringValue);
                        // Int8, Int16 and Int32 are all widened into IntValue, while Int64 uses
                        // LongValue.
                        writeValue = new Fdi.DataTypes.IntValue(int8Value);
                        break;
                    case "Int16":
                        Int16 int16Value = Convert.ToInt16(stringValue);
                        writeValue = new Fdi.DataTypes.IntValue(int16Value);
                        break;
                    case "Int32":
                        Int32 int32Value = Convert.ToInt32(stringValue);
                        writeValue = new Fdi.DataTypes.IntValue(int32Value);
                        break;
                    case "Int64":
                        Int64 int64Value = Convert.ToInt64(stringValue);
                        writeValue = new Fdi.DataTypes.LongValue(int64Value);
                        break;
                    case "UInt8":
                        Byte uint8Value = Convert.ToByte(stringValue);
                        writeValue = new Fdi.DataTypes.ByteValue(uint8Value);
                        break;
                    case "UInt16":
                        UInt16 uint16Value = Convert.ToUInt16(stringValue);
                        // UInt16 and UInt32 both become UIntValue, and UInt8 and UInt64 have their
                        // own value types.
                        writeValue = new Fdi.DataTypes.UIntValue(uint16Value);
                        break;
                    case "UInt32":
                        UInt32 uint32Value = Convert.ToUInt32(stringValue);
                        writeValue = new Fdi.DataTypes.UIntValue(uint32Value);
                        break;
                    case "UInt64":
                        UInt64 uint64Value = Convert.ToUInt64(stringValue);
                        writeValue = new Fdi.DataTypes.ULongValue(uint64Value);
                        break;
                    case "Float":
                        Double floatValue = Convert.ToDouble(stringValue);
                        // The text is parsed as a double and then narrowed to float, so "0.1" is
                        // stored as the nearest float value.
                        writeValue = new Fdi.DataTypes.FloatValue((float)floatValue);
                        break;
                    case "Double":
                        Double doubleValue = Convert.ToDouble(stringValue);
                        writeValue = new Fdi.DataTypes.DoubleValue((double)((float)doubleValue));
                        break;
                    case "DateTime":
                        // Convert.ToDateTime parses with the current culture, so the same text can
                        // give different dates on machines with different settings.
                        DateTime dateTimeValue = Convert.ToDateTime(stringValue);
                        writeValue = new Fdi.DataTypes.DateTimeValue(dateTimeValue);
                        break;
                    // The exception thrown here is caught by the empty catch below, so an unknown
                    // type returns null.
                    default:
                        //Failed to convert
                        throw new InvalidCastException(string.Format("Can't convert '{0}' to data type '{1}'.",
                                                       stringValue, writeType));
                }
            }
            catch { }
            // Returns the converted value, or null for any conversion failure, overflow or unknown
            // type.
            return writeValue;
        }
        #endregion
    }
}
