/*
 * Parses UID layout XML text into a ParameterItem. The runtime type of the object returned by the
 * injected data source provider is the type that XmlSerializer deserializes to. The result must be
 * a LayoutInformationBase with a non-null Item, and that Item is returned.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

public class UidLayoutFactory : IBaseTFactory
{
    private readonly IDataSourceProvider uidLayoutInformationFactory;
    private ILogger logger;

    protected ILogger GetLogger()
    {
        return logger;
    }

    private void SetLogger(ILogger value)
    {
        logger = value;
    }

    public UidLayoutFactory(IDataSourceProvider uidLayoutInformationFactory, ILogger logger)
    {
        if (uidLayoutInformationFactory == null) throw new ArgumentNullException(nameof(uidLayoutInformationFactory), "the uidLayoutInformationFactory cannot be null.");
        if (logger == null) throw new ArgumentNullException(nameof(logger), "logger cannot be null.");
        SetLogger(logger);
        this.uidLayoutInformationFactory = uidLayoutInformationFactory;
    }

    public ParameterItem CreateBaseT(string fileText)
    {
        LayoutInformationBase result;
        try
        {
            // The data source is fetched on every call, and its runtime type decides which XML
            // shape is accepted.
            var dataType = uidLayoutInformationFactory.GetDataSource().GetType();
            using (var textReader = new StringReader(fileText))
            {
                XmlSerializer serializer = new XmlSerializer(dataType);
                // The `as` cast gives null when the deserialized type does not derive from
                // LayoutInformationBase.
                result = serializer.Deserialize(textReader) as LayoutInformationBase;
            }

            if (result == null)
                throw new StatusException(new Status(ClientStatus.ParseFailed, StatusType.Information, false), "Deserialization failed when parsing the UID XML.");

            if (result.Item == null)
                throw new StatusException(new Status(ClientStatus.ParseFailed, StatusType.Information, false), "A generated Item was not valid during parsing the UID XML during Deserialization.");
        }
        catch (Exception ex)
        {
            // This also catches the two StatusExceptions above, so callers always see this outer
            // ParseFailed message with the specific failure as the inner exception.
            throw new StatusException(new Status(ClientStatus.ParseFailed, StatusType.Information, false), "An Exception occurred when attempting to Deserialize the UID XML.", ex);
        }

        return result.Item;
    }
}
