/*
 * Turns values fetched from a data source into client result objects, and reports failures as
 * Status values instead of throwing. ConvertFromFunc runs the fetch and hands its value to
 * ConvertObject. ConvertObject dispatches on runtime type: records go through the base factory,
 * object lists are converted element by element, and XElements go to the serializer. Each failure
 * is logged under the "General" and "Client" categories and replaced by a Status or a
 * FailedUidContent. ConvertToSingleResult and ConvertToResultList then wrap such values in typed
 * results, turning Status and FailedUidContent into failures. The injected collaborators are the
 * only state.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;


public class UidResultConverter : IUidResultConverter
{
    /// <summary>
    /// Used for single records and for each element of a record sequence; the content factory below
    /// is only reached through ConvertToUidContent.
    /// </summary>
    private readonly IUidBaseFactory _uidBaseFactory;
    private readonly IUidContentFactory _uidContentFactory;
    private readonly ILogger _logger;
    private readonly IDataSerializationService _dataSerializer;


    public UidResultConverter(IUidBaseFactory uidBaseFactory,
                              IUidContentFactory uidContentFactory,
                              ILogger logger,
                              IDataSerializationService dataSerializer)
    {
        // All four dependencies are required, so a missing one fails at construction rather than
        // on a later conversion.
        if (uidBaseFactory == null) throw new ArgumentNullException(nameof(uidBaseFactory), "Must provide a valid IUidBaseFactory");
        if (uidContentFactory == null) throw new ArgumentNullException(nameof(uidContentFactory), "Must provide a valid uidContentFactory");
        if (logger == null) throw new ArgumentNullException(nameof(logger), "logger cannot be null.");
        if (dataSerializer == null) throw new ArgumentNullException(nameof(dataSerializer), "dataSerializer cannot be null");

        _logger = logger;
        _uidBaseFactory = uidBaseFactory;
        _uidContentFactory = uidContentFactory;
        _dataSerializer = dataSerializer;
    }

    /// <summary>
    /// A throwing fetch is logged with the delegate's target and method, and DependencyFailed is
    /// returned at once, without conversion; a fetch that returns null becomes ResultTypeInvalid
    /// through ConvertObject.
    /// </summary>
    public object ConvertFromFunc(Func<object> getElementFunction, IModelContext modelContext, SystemId systemId)
    {

        object ret = null;

        try
        {
            ret = getElementFunction();
        }
        catch (Exception exception)
        {
            _logger.Log(new LogEntry($"An {exception.GetType()} exception occurred when attempting to get an element from the BaseT class with target {getElementFunction.Target} and method {getElementFunction.Method}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"Exception", exception}
                }, System.Diagnostics.TraceEventType.Error));

            return new Status(ClientStatus.DependencyFailed, StatusType.Error, false);
            
        }

        return ConvertObject(ret, modelContext, systemId);
    }

    /// <summary>
    /// Case order matters: IEnumerable&lt;BaseRecord&gt; must be tested before List&lt;object&gt;, since
    /// each maps records differently. Unknown types pass through unchanged, so a Status already
    /// returned upstream reaches the caller as is.
    /// </summary>
    public object ConvertObject(object value, IModelContext modelContext, SystemId systemId)
    {
        object retVal;
        switch (value)
        {
            case BaseRecord record:
                retVal = ConvertToUidBase(record, modelContext, systemId);
                break;
            // Matches sequences typed as records, such as List<BaseRecord>; a List<object> does
            // not match here even if it holds only records, so it falls to the next case.
            case IEnumerable<BaseRecord> records:
                List<object> uidBaseList = new List<object>();
                foreach (BaseRecord r in records)
                    uidBaseList.Add(ConvertToUidBase(r, modelContext, systemId));
                retVal = uidBaseList;
                break;
            // Recurses on each element, so nested lists become nested List<object>, and a null
            // element becomes a ResultTypeInvalid Status in its slot.
            case List<object> objects:
                List<object> resultList = new List<object>();
                foreach (object o in objects)
                    resultList.Add(ConvertObject(o, modelContext, systemId));
                retVal = resultList;
                break;
            case XElement xElement:
                retVal = DeserializeElement(xElement);
                break;
            case null:
                retVal = new Status(ClientStatus.ResultTypeInvalid);
                break;
            default:
                retVal = value;
                break;
        }

        return retVal;
    }



    /// <summary>
    /// A StatusException keeps its own status inside the FailedUidContent; any other exception
    /// becomes UidBaseInstantiationFailed, so the caller always gets an IUidBase back.
    /// </summary>
    public IUidBase ConvertToUidBase(BaseRecord record, IModelContext modelContext, SystemId systemId)
    {
        IUidBase retval;
        try
        {
            retval = _uidBaseFactory.CreateUidBase(record, modelContext, systemId);
        }
        catch (StatusException statusException)
        {
            retval = new FailedUidContent(statusException.Status);
            _logger.Log(new LogEntry($"A StatusException occurred when attempting to creating a UidBase from the BaseT {record}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"StatusException", statusException}
                }, System.Diagnostics.TraceEventType.Error));
        }
        catch (Exception exception)
        {
            retval = new FailedUidContent(new Status(ClientStatus.UidBaseInstantiationFailed));
            _logger.Log(new LogEntry($"An {exception.GetType()} exception occurred when attempting to creating a UidBase from the BaseT {record}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"Exception", exception}
                }, System.Diagnostics.TraceEventType.Error));
        }

        return retval;
    }

    /// <summary>
    /// A null result returns DeserializeNull straight from inside the try, so it is not logged; a
    /// StatusException passes its status through, and any other exception becomes
    /// DeserializeFailed.
    /// </summary>
    public object DeserializeElement(XElement element)
    {
        object retVal;

        try
        {
            retVal = _dataSerializer.Deserialize(element);
            if (retVal == null)
                return new Status(ClientStatus.DeserializeNull);
        }
        catch (StatusException statusException)
        {
            retVal = statusException.Status;
            _logger.Log(new LogEntry($"A StatusException occurred when attempting to use the IDataSerializationService to convert the XElement {element}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"StatusException", statusException}
                }, System.Diagnostics.TraceEventType.Error));
        }
        catch (Exception exception)
        {
            retVal = new Status(ClientStatus.DeserializeFailed);
            _logger.Log(new LogEntry($"An {exception.GetType()} exception occurred when attempting to use teh IDataSerializationService to convert the XElement {element}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"Exception", exception}
                }, System.Diagnostics.TraceEventType.Error));
        }

        return retVal;
    }

    /// <summary>
    /// Same failure mapping as ConvertToUidBase, including the UidBaseInstantiationFailed status
    /// for unexpected exceptions, but it uses the content factory.
    /// </summary>
    public IUidContent ConvertToUidContent(BaseRecord record, IModelContext modelContext, SystemId systemId)
    {
        IUidContent retval;
        try
        {
            retval = _uidContentFactory.CreateUidContent(record, modelContext, systemId);
        }
        catch (StatusException statusException)
        {
            retval = new FailedUidContent(statusException.Status);
            _logger.Log(new LogEntry($"A StatusException occurred when attempting to creating a UidContent from the BaseT {record}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"StatusException", statusException}
                }, System.Diagnostics.TraceEventType.Error));
        }
        catch (Exception exception)
        {
            retval = new FailedUidContent(new Status(ClientStatus.UidBaseInstantiationFailed));
            _logger.Log(new LogEntry($"An {exception.GetType()} exception occurred when attempting to creating a UidContent from the BaseT {record}",
                new[] { "General", "Client" },
                new Dictionary<string, object>()
                {
                    {"Exception", exception}
                }, System.Diagnostics.TraceEventType.Error));
        }

        return retval;
    }

    /// <summary>
    /// Status and FailedUidContent are checked before T, so a failure is never wrapped as data when
    /// T is object or an interface they satisfy. A null value matches no type pattern and ends in
    /// the default case.
    /// </summary>
    public SingleResult<T> ConvertToSingleResult<T>(object value)
    {
        SingleResult<T> ret;
        switch (value)
        {
            case Status errorStatus:
                ret = new SingleResult<T>(errorStatus, ClientStatus.FailedToCreateResultClassInstance);
                break;
            case FailedUidContent failedUid:
                ret = new SingleResult<T>(failedUid.GetStatus(), ClientStatus.FailedToCreateResultClassInstance);
                break;
            case T result:
                ret = new SingleResult<T>(result);
                break;
            default:
                // Reached for null and for any value that is neither a failure nor a T.
                ret = new SingleResult<T>(null, ClientStatus.ResultTypeInvalid);
                break;
        }
        return ret;
    }

    /// <summary>
    /// Expects the List&lt;object&gt; shape that ConvertObject produces. For example, a
    /// List&lt;BaseRecord&gt; passed in directly is not a List&lt;object&gt;, so the list as a
    /// whole fails with DataCouldNotBeConvertedToSingleResult.
    /// </summary>
    public ResultList<T> ConvertToResultList<T>(object value) where T : class
    {
        ResultList<T> ret = new ResultList<T>();
        SingleResult<List<object>> listResult = this.ConvertToSingleResult<List<object>>(value);
        if (!listResult.Status.IsSuccessful)
        {
            ret.SetStatusFailure(listResult.Status, ClientStatus.DataCouldNotBeConvertedToSingleResult);
        }
        else
        {
            // Each element is wrapped on its own, so one FailedUidContent among three records
            // gives one failed entry and two successful ones.
            foreach (object o in listResult.Data)
            {
                ret.AddSingleResult(this.ConvertToSingleResult<T>(o));
            }
        }


        return ret;
    }

}
