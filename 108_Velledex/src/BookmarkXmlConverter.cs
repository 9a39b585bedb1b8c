using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using Action = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Uid;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Converts bookmarks of DD items to and from their xml representation.
/// </summary>
public class BookmarkXmlConverter : IUidAttributeWriter, IConversionSupport
{
    /// <summary>
    /// These names are written into bookmark XML and looked up again when bookmarks are read.
    /// Renaming a value makes bookmarks that were already stored unreadable. The Uid* and DdItem*
    /// sets live in separate dictionaries, so equal strings such as "Action" in both sets do not
    /// clash.
    /// </summary>
    public const string UidEditDisplay = "EditDisplay";
    public const string UidChart = "Chart";
    public const string UidGraph = "Graph";
    public const string UidGrid = "Grid";
    public const string UidTable = "Table";
    public const string UidMenu = "Menu";
    public const string UidPage = "Page";
    public const string UidGroup = "Group";
    public const string UidDialog = "Dialog";
    public const string UidWindow = "Window";
    public const string UidWriteAsOne = "WriteAsOne";
    public const string UidAction = "Action";
    public const string UidImage = "Image";
    public const string UidParameter = "Parameter";
    public const string UidPlugin = "Plugin";
    public const string DdItemAction = "Action";
    public const string DdItemBit = "Bit";
    public const string DdItemChart = "Chart";
    public const string DdItemCollection = "Collection";
    public const string DdItemEditDisplay = "EditDisplay";
    public const string DdItemGraph = "Graph";
    public const string DdItemGrid = "Grid";
    public const string DdItemImage = "Image";
    public const string DdItemMenu = "Menu";
    public const string DdItemVariable = "Variable";
    public const string DdItemWriteAsOne = "WriteAsOne";
    public const string DdItemPlugin = "Plugin";
    public const string BookmarkElementName = "Bookmark";
    public const string BookmarkDataName = "BookmarkData";
    public const string BookmarkVersionName = "BookmarkVersion";
    /// <summary>
    /// The version is written into every bookmark, but none of the parse methods here read or check
    /// it.
    /// </summary>
    public const string BookmarkVersionValue = "1.0";
    public const string UidGeneratorTypeName = "UidGeneratorType";
    public const string DdItemTypeName = "DdItemType";
    public const string ReferenceIdentifierName = "ReferenceIdentifier";

    [NotNull]
    private readonly IStatusXmlFactory statusXmlFactory;

    [NotNull]
    private readonly ILogger logger;

    [NotNull]
    private readonly IDataSerializationService dataSerializationService;

    /// <summary>
    /// The key is the name stored in the bookmark, and the value is the generator type it stands
    /// for. Writing looks up the key by value, so each type must appear only once or the name
    /// written is ambiguous. Reading looks up the type by key.
    /// </summary>
    [NotNull]
    private readonly IDictionary<string, Type> uidGeneratorTypes = new Dictionary<string, Type>
    {
        { UidEditDisplay, typeof( EditDisplayUidGenerator ) },
        { UidChart, typeof( ChartUidGenerator ) },
        { UidGraph, typeof( GraphUidGenerator ) },
        { UidGrid, typeof( GridUidGenerator ) },
        { UidTable, typeof( TableUidGenerator ) },
        { UidMenu, typeof( MenuUidGenerator ) },
        { UidPage, typeof( PageUidGenerator ) },
        { UidGroup, typeof( GroupUidGenerator ) },
        { UidDialog, typeof( DialogUidGenerator ) },
        { UidWindow, typeof( WindowUidGenerator ) },
        { UidWriteAsOne, typeof( SubUidElementWriter ) },
        { UidAction, typeof( ReferenceItemWriter ) },
        { UidParameter, typeof( ParameterUidGenerator ) },
        { UidImage, typeof( ValidityImageBuilder ) },
        { UidPlugin, typeof( ValidityAttributeParser ) },
    };

    /// <summary>
    /// This table is searched by exact type when writing. Creating an item when reading uses the
    /// switch in Create, not this table, so a new entry needs a matching case there too.
    /// </summary>
    [NotNull]
    private readonly IDictionary<string, Type> ddItemTypes = new Dictionary<string, Type>
    {
        { DdItemAction, typeof( Action ) },
        { DdItemBit, typeof( Bit ) },
        { DdItemChart, typeof( Chart ) },
        { DdItemCollection, typeof( Collection ) },
        { DdItemEditDisplay, typeof( EditDisplay ) },
        { DdItemGraph, typeof( Graph ) },
        { DdItemGrid, typeof( Grid ) },
        { DdItemImage, typeof( Image ) },
        { DdItemMenu, typeof( Menu ) },
        { DdItemVariable, typeof( Variable ) },
        { DdItemWriteAsOne, typeof( WriteAsOne ) },
        { DdItemPlugin, typeof( Plugin ) },
    };

    /// <summary>
    /// Initializes a new instance of the <see cref="BookmarkXmlConverter"/> class.
    /// </summary>
    /// <param name="statusXmlFactory">The status XML factory.</param>
    /// <param name="logger">The logger this should use.</param>
    /// <param name="dataSerializationService">The object that will manage serializing/deserializing identity.</param>
    public BookmarkXmlConverter( [NotNull] IStatusXmlFactory statusXmlFactory, [NotNull] ILogger logger, [NotNull] IDataSerializationService dataSerializationService )
    {
        this.statusXmlFactory = statusXmlFactory;
        this.logger = logger;
        this.dataSerializationService = dataSerializationService;
    }

    /// <summary>
    /// Bookmarks the specified UID generator type.
    /// </summary>
    /// <param name="uidGeneratorType">Type of the UID generator.</param>
    /// <param name="ddItemType">Type of the dd item.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="bookmarkData">The bookmark data.</param>
    /// <returns>
    /// This returns a status indicating the outcome of the attempted bookmark creation.
    /// </returns>
    public Status BuildBookmarkXml( [NotNull] Type uidGeneratorType, [NotNull] Type ddItemType, [NotNull] [ElementDependency( "uidGeneratorType" ), ElementDependency( "ddItemType" )] DdItemReferenceIdentifier referenceIdentifier, [CanBeNull] out string bookmarkData )
    {
        // The out value stays null whenever the status is not successful.
        bookmarkData = null;
        Status status = CreateBookmarkElement( uidGeneratorType, ddItemType, referenceIdentifier, out var xmlBookmarkData );
        if( status.IsSuccessful )
        {
            // XElement.ToString formats the output with indentation, so the string is not
            // byte-stable against a compact form of the same XML.
            bookmarkData = xmlBookmarkData.ToString();
        }

        return status;
    }

    /// <summary>
    /// Bookmarks the specified UID generator type.
    /// </summary>
    /// <param name="uidGeneratorType">Type of the UID generator.</param>
    /// <param name="ddItemType">Type of the dd item.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="bookmarkData">The bookmark data.</param>
    /// <returns>
    /// Status indicating the outcome of the attempted bookmark creation.
    /// </returns>
    [SuppressMessage( "CA1031", "Unhandled exceptions here indicate an unexpected bug, there is no way to know exactly what has occurred so only a general message is indicated." )]
    public Status CreateBookmarkElement( [NotNull] Type uidGeneratorType, [NotNull] Type ddItemType, [NotNull] [ElementDependency( "uidGeneratorType" ), ElementDependency( "ddItemType" )] DdItemReferenceIdentifier referenceIdentifier, [CanBeNull] out XElement bookmarkData )
    {
        // Callers must check the status before they use the element, because it is null on every
        // failure path.
        bookmarkData = null;
        Status status = new Status( StatusCodes.CommonStatus.Success, StatusType.Information, true );
        try
        {
            // The element has this shape: BookmarkData containing BookmarkVersion "1.0",
            // UidGeneratorType such as "Menu", DdItemType such as "Menu" and ReferenceIdentifier
            // holding the serialized identifier. The readers find the children by these names, not
            // by their order.
            XElement bookmark = new XElement( BookmarkDataName );
            bookmark.Add( new XElement( BookmarkVersionName, BookmarkVersionValue ) );
            bookmark.Add( new XElement( UidGeneratorTypeName, GetUidGeneratorTypeName( uidGeneratorType ) ) );
            bookmark.Add( new XElement( DdItemTypeName, GetDDItemTypeName( ddItemType ) ) );
            bookmark.Add( new XElement( ReferenceIdentifierName, dataSerializationService.Serialize( referenceIdentifier ) ) );
            // The element is assigned only after all four children are built, so a failure part
            // way never exposes a partial bookmark.
            bookmarkData = bookmark;
        }
        catch( StatusException exception )
        {
            // A StatusException already carries a specific status, such as an unrecognized
            // generator type, and that status is passed through. Any other exception becomes an
            // Internal error further down.
            status = exception.Status;
            LogEntry logEntry = new LogEntry( "Unhandled exception occurred while creating bookmark data.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error );
            logEntry.ExtendedProperties.Add( UidGeneratorTypeName, uidGeneratorType );
            logEntry.ExtendedProperties.Add( DdItemTypeName, ddItemType );
            logEntry.ExtendedProperties.Add( "RefId", referenceIdentifier );
            logEntry.ExtendedProperties.Add( "Exception", exception );
            logger.Log( logEntry );
        }
        catch( Exception exception )
        {
            status = new Status( StatusCodes.InformationModelStatus.Internal, StatusType.Error, false ); // Unkown error
            LogEntry logEntry = new LogEntry( "Unhandled exception occurred while creating bookmark data.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error );
            logEntry.ExtendedProperties.Add( UidGeneratorTypeName, uidGeneratorType );
            logEntry.ExtendedProperties.Add( DdItemTypeName, ddItemType );
            logEntry.ExtendedProperties.Add( "RefId", referenceIdentifier );
            logEntry.ExtendedProperties.Add( "Exception", exception );
            logger.Log( logEntry );
        }

        return status;
    }

    /// <summary>
    /// Adds the bookmark to the location specified.
    /// </summary>
    /// <param name="location">The location.</param>
    /// <param name="uidGeneratorType">Type of the UID generator.</param>
    /// <param name="ddItemType">Type of the dd item.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    [SuppressMessage( "CA1062", "We know location is not null because this is an internal method that is always checked." )]
    public void AddBookmarkElement( [NotNull] XElement location, [NotNull][ElementDependency( "uidGeneratorType" ), ElementDependency( "ddItemType" ), ElementDependency( "referenceIdentifier" )] Type uidGeneratorType, [NotNull][ElementDependency( "uidGeneratorType" ), ElementDependency( "ddItemType" ), ElementDependency( "referenceIdentifier" )] Type ddItemType,  [NotNull][ElementDependency( "uidGeneratorType" ), ElementDependency( "ddItemType" ), ElementDependency( "referenceIdentifier" )] DdItemReferenceIdentifier referenceIdentifier)
    {
        // The Bookmark wrapper is always added to the location. On failure it carries a status
        // attribute in place of the data, so the caller sees the failure in the XML rather than as
        // an exception.
        XElement bookmark = new XElement( BookmarkElementName );
        Status bookmarkStatus = CreateBookmarkElement( uidGeneratorType, ddItemType, referenceIdentifier, out XElement xmlBookmark);
        if (bookmarkStatus.IsSuccessful)
        {
            bookmark.Add(xmlBookmark);
        }
        else
        {
            statusXmlFactory.AddStatus(bookmark, "AttributeStatus", bookmarkStatus);
        }

        location.Add( bookmark );
    }

    /// <summary>
    /// Extracts the type of the UID generator from a bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    /// <returns>The type.</returns>
    /// <exception cref="KeyNotFoundException">This is thrown if the Uid generator type is not recognized.</exception>
    [NotNull]
    public Type ResolveUidGeneratorType( [NotNull] string bookmark )
    {
        // This method does not catch anything. Malformed XML throws XmlException, a missing
        // element makes First throw InvalidOperationException, and an unknown name throws
        // KeyNotFoundException. The string must be the BookmarkData element itself, because only
        // its direct children are searched.
        string uidGeneratorType = XElement.Parse( bookmark ).Elements( UidGeneratorTypeName ).First().Value;
        return uidGeneratorTypes[ uidGeneratorType ];
    }

    /// <summary>
    /// Extracts the reference identifier from a bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    /// <returns>The reference identifier typed to object.</returns>
    [NotNull]
    public DdItemReferenceIdentifier ParseReferenceId( [NotNull] string bookmark )
    {
        XElement referenceIdentifierElement = XElement.Parse( bookmark ).Elements( ReferenceIdentifierName ).First();
        // The ReferenceIdentifier element itself is handed to the deserializer. The cast throws
        // InvalidCastException if the stored data is of another type.
        return (DdItemReferenceIdentifier)dataSerializationService.Deserialize( referenceIdentifierElement );
    }

    /// <summary>
    /// Extracts the reference identifier and the DD item from a bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    /// <returns>The bookmark information.</returns>
    [NotNull]
    public Reference ParseBookmark( [NotNull] string bookmark )
    {
        // The reference identifier is parsed before the item is created, so failures in the
        // identifier surface first. Each part parses the string again on its own.
        return new Reference( ParseReferenceId( bookmark ), Create( bookmark ) );
    }

    /// <summary>
    /// Gets the name of the UID generator type for a specified UID Type.
    /// </summary>
    /// <param name="uidGeneratorType">Type of the UID generator.</param>
    /// <returns>The name of the UID generator type.</returns>
    /// <exception cref="StatusException">This is thrown if the specified UID generator type is unrecognized.</exception>
    [NotNull]
    private string GetUidGeneratorTypeName( [NotNull] Type uidGeneratorType )
    {
        // Matching uses exact type equality, so a subclass of a listed generator is not recognized
        // and throws.
        foreach( var uidGenerator in uidGeneratorTypes )
        {
            if( uidGenerator.Value == uidGeneratorType )
            {
                return uidGenerator.Key;
            }
        }

        // CreateBookmarkElement catches this exception and turns it into the returned status.
        throw new StatusException( new Status( StatusCodes.InformationModelStatus.UidGeneratorTypeNotRecognized, StatusType.Error, false ) );
    }

    /// <summary>
    /// Gets the name of the DD item type for a specified DD item type.
    /// </summary>
    /// <param name="ddItemType">Type of the dd item.</param>
    /// <returns>The name of the DD item type.</returns>
    [NotNull]
    private string GetDDItemTypeName( [NotNull] Type ddItemType )
    {
        foreach( var uidGenerator in ddItemTypes )
        {
            if( uidGenerator.Value == ddItemType )
            {
                return uidGenerator.Key;
            }
        }

        // A simple menu can be used but no one will ever see the name anyway
        return DdItemMenu;
    }

    /// <summary>
    /// Creates the specified bookmark.
    /// </summary>
    /// <param name="bookmark">The bookmark.</param>
    /// <returns>The created DD Item.</returns>
    [NotNull]
    private DdItem Create( [NotNull] string bookmark )
    {
        // Menu is also the result when the stored DdItemType matches no case. Every created item
        // is named "Bookmark" rather than after the original item, so only its kind is restored.
        DdItem ddItem = new Menu( BookmarkElementName );
        string ddItemType = XElement.Parse( bookmark ).Elements( DdItemTypeName ).First().Value;
        // The cases must stay in step with the ddItemTypes table. A name listed there but missing
        // here would silently read back as Menu.
        switch( ddItemType )
        {
            case DdItemAction:
                ddItem = new Action( BookmarkElementName );
                break;
            case DdItemBit:
                ddItem = new Bit( BookmarkElementName );
                break;
            case DdItemChart:
                ddItem = new Chart( BookmarkElementName );
                break;
            case DdItemCollection:
                ddItem = new Collection( BookmarkElementName );
                break;
            case DdItemEditDisplay:
                ddItem = new EditDisplay( BookmarkElementName );
                break;
            case DdItemGraph:
                ddItem = new Graph( BookmarkElementName );
                break;
            case DdItemGrid:
                ddItem = new Grid( BookmarkElementName );
                break;
            case DdItemImage:
                ddItem = new Image( BookmarkElementName );
                break;
            case DdItemMenu:
                ddItem = new Menu( BookmarkElementName );
                break;
            case DdItemVariable:
                ddItem = new Variable( BookmarkElementName, 1u );
                break;
            case DdItemWriteAsOne:
                ddItem = new WriteAsOne( BookmarkElementName );
                break;
            case DdItemPlugin:
                ddItem = new Plugin( BookmarkElementName );
                break;
        }

        return ddItem;
    }
}
