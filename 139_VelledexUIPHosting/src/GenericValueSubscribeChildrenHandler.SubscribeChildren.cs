using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using ReadResult = Velledex.CCS.InformationModel.Interfaces.Results.ReadResult;

namespace Velledex.UIPHosting
{
    public partial class GenericValueSubscribeChildrenHandler
    {
        /// <summary>
        /// Reads the handler's attribute of the item's node from the information model and converts it to the FDI
        /// value the UIP is sent: the Value with the status of its quality, enumeration and bit-enumeration sets,
        /// ranges, array dimensions and the variable type by their converters, any other attribute by its value.
        /// A failed read gives a null value with status Bad. The handler subscribes no children of its own.
        /// </summary>
        public SubscribeChildrenResult SubscribeChildren(MonitoredSubscriptionItem monitoredSubscriptionItem, string nodePath, XElement itemXml, IPerformanceRecorder recorder)
        {
            var item = monitoredSubscriptionItem;
            var readSpecifier = new ReadSpecifier(item.ActivityManager.RootNodeId, nodePath, new List<string> { _attributeName }, item.CallContext, item.SystemId);
            ReadResult readResult = item.ActivityManager.EndRead(item.ActivityManager.BeginRead(readSpecifier, _ => { }, null));
            recorder?.AddMark("SubscribeChildren - read [" + nodePath + "|" + _attributeName + "]");

            StatusCode statusCode = StatusCode.Bad;
            DataValue dataValue = new NullValue();
            if (readResult.Status.IsSuccessful && readResult.AttributeReadResults.Any() && readResult.AttributeReadResults.First().Status.IsSuccessful)
            {
                switch (_attributeName)
                {
                    case "Value":
                        dataValue = HandleGenericValueValue(item, readResult, dataValue, nodePath, ref statusCode);
                        break;
                    case "EnumeratedItemSet":
                        dataValue = ConvertToFDIEnumerationAlert(readResult, dataValue, ref statusCode);
                        break;
                    case "BitEnumeratedItemSet":
                        dataValue = ConvertToFDIEnumeration(readResult, dataValue, ref statusCode);
                        break;
                    case "ListOfRanges":
                        dataValue = ConvertToFDIMinMaxRange(readResult, dataValue, ref statusCode);
                        break;
                    case "ArrayDimensions":
                        dataValue = ConvertToFDIInteger(readResult, dataValue, ref statusCode);
                        break;
                    case "VariableType":
                        dataValue = ConvertToFDIValue(item, readResult, dataValue, ref statusCode);
                        break;
                    default:
                        dataValue = DetermineType(item.SystemId, readResult.AttributeReadResults.First().AttributeValue, nodePath, item.CallContext, item.ActivityManager) ?? new NullValue();
                        statusCode = StatusCode.Good;
                        break;
                }
            }
            else
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - SubscribeChildren", "Read failed for [" + nodePath + "|" + _attributeName + "]");
            }

            return new SubscribeChildrenResult { Value = dataValue, StatusCode = statusCode };
        }
    }
}
