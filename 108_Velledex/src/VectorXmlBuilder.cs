using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using VectorReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.VectorReference;

/// <summary>
/// Writes a VectorReference as a Vector element holding a Description and an Items list, writing
/// each supported child through its own DD element writer.
/// </summary>
public class VectorXmlBuilder: IElementWriter
{
    #region fields
    /// <summary>
    /// Factory of the child DD element writers.
    /// </summary>
    private readonly IDdElementWriterFactory fdiDdItemConverterRepository;
    private readonly IDdItemTypeFilter ddItemTypeFilter; 
    private readonly IStatusXmlFactory statusSerializer;
    private readonly IReferenceFilter referenceFilter;

    private readonly ILogger logger;
    #endregion

    #region Constructors and Destructors

   /// <summary>
    /// The constructor for the VectorXmlBuilder.
    /// </summary>
    /// <param name="fdiDdItemConverterRepository">The factory of child DD element writers.</param>
    /// <param name="ddItemTypeFilter">DD item type filter</param>
    /// <param name="statusSerializer">The factory that adds status elements.</param>
    /// <param name="referenceFilter">The filter that yields the child references.</param>
    public VectorXmlBuilder(IDdElementWriterFactory fdiDdItemConverterRepository,
                            IDdItemTypeFilter ddItemTypeFilter,
                            IStatusXmlFactory statusSerializer,
                            IReferenceFilter referenceFilter, ILogger logger)
    {
        this.fdiDdItemConverterRepository = fdiDdItemConverterRepository;
        this.ddItemTypeFilter = ddItemTypeFilter;
        this.statusSerializer = statusSerializer;
        this.referenceFilter = referenceFilter;
        this.logger = logger;
    }

    #endregion
    #region Public Methods
    /// <summary>
    /// Write a DD item as XML( <see cref="IElementWriter"/>).
    /// </summary>
    /// <param name="fullConfiguration">The node that represents the entire configuration fragment and references that 
    /// were passed to the Node Tree Service to construct the tree.</param>
    /// <param name="parent">The XML data representation of the parent in this conversion.</param>
    /// <param name="reference">The DD item reference that triggered this conversion.</param>
    /// <param name="context">The node context that triggered this conversion.</param>
    /// <param name="readInfo">The attribute read information of the node tree construction process.</param>
    public void WriteElement(XElement fullConfiguration, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
		var vector = new XElement("Vector");            
        // Attached before the contents are filled in, so an exception part way through leaves a
        // partial Vector under the parent.
        parent.Add(vector);

        // Direct cast, so a reference of another type throws InvalidCastException after the empty
        // Vector has already been added.
        var vectorReference = (VectorReference) reference;

        var description = new XElement("Description");
        // Setting Value replaces the content with text, and a null description throws
        // ArgumentNullException.
        description.Value = vectorReference.Description;
        vector.Add(description);

        var valuesElement = new XElement("Items");
        vector.Add(valuesElement);

        // create nodes for the iterated references
        using (var iteratedReferences = referenceFilter.FilterReferences(vectorReference.VectorItems, context.UidNode,
                                                                     context.CallContext).GetEnumerator())
        {
            while(iteratedReferences.MoveNext())
            {
                var iteratedItem = iteratedReferences.Current;
                // The child writer gets the Vector as its configuration root and Items as its
                // parent, so child status and output end up inside Items.
                if (ddItemTypeFilter.IsMatchingDdItem(typeof(Vector), iteratedItem.DdItem))
                {
                    fdiDdItemConverterRepository.GetDdElementWriter(iteratedItem.DdItem).WriteElement(vector, valuesElement, iteratedItem, context, ref readInfo);
                }
                else
                {
                    // Unsupported children do not stop the loop; each adds its own error status
                    // under Items and a log entry naming the child and parent item types.
                    Status vectorStatus = new Status(StatusCodes.InformationModelStatus.UnknownChildReferenceType, StatusType.Error, false);
                    statusSerializer.AddStatus(valuesElement, "ElementStatus", vectorStatus);

                    var logEntry = new LogEntry(string.Format("Unsupported child DdItem {0} found for DdItem {1} ",
                                        iteratedItem.DdItem.GetType(), reference.DdItem.GetType()),
                                         new List<string> { "General", "Information Model" }, null,
                                         System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Node", context.UidNode);
                    logEntry.ExtendedProperties.Add("Status", vectorStatus);
                    logger.Log(logEntry);

                    continue;
                }
            }
        }
	}

    #endregion
}
