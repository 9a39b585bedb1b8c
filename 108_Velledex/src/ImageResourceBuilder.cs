/*
 * Turns an Image item of a resource file definition into XML. It registers the item's Path as a
 * reference on the node, then emits an Image element that points at the referenced node by its
 * NodeId. A missing or empty Path instead puts a format-error status on the value element and logs
 * an error naming the device.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using static Velledex.CCS.InformationModel.Data.Constants;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// A state writer for item elements whose local name matches the key "Image". Results go into the
/// value element it receives, not a return value.
/// </summary>
public class ImageResourceBuilder : IStateWriter
{
    /// <summary>
    /// Store where path entries are registered against a node; the node then resolves them by
    /// label.
    /// </summary>
    private readonly IReferenceStore _uidContext;
    private readonly IStatusXmlFactory _statusXmlFactory;
    private readonly ILogger logger;

    public ImageResourceBuilder(IReferenceStore uidContext, IStatusXmlFactory statusXmlFactory, ILogger logger)
    {
        _uidContext = uidContext;
        _statusXmlFactory = statusXmlFactory;
        this.logger = logger;
    }

    public string GetStateKey()
    {
        // This key selects this writer for items named Image when the state writers are looked up
        // by element name.
        return "Image";
    }

    public void WriteState(ParameterArguments data, ref AttributeReadInfo readInfo)
    {
        // An attribute that is present but empty and one that is missing both count as errors.
        // They only differ in the text of the log message.
        XAttribute pathAttrib = data.GetDefinition().Attribute("Path");
        string aAjvValue;
        if (pathAttrib != null)
        {
            aAjvValue = pathAttrib.Value;
            if (!string.IsNullOrEmpty(aAjvValue))
            {
                // The label stands in for the path as the reference key, with slashes swapped for
                // underscores; for example "img/logo.png" becomes "img_logo.png".
                string label = aAjvValue.Replace('/', '_');
                PathEntry content = new PathEntry(aAjvValue, label);
                // The reference has to be added before the lookup on the next line, because that
                // lookup resolves the same label to get the target NodeId.
                _uidContext.AddReference((INode)data.GetNode(), content);
                Reference reference = ((INode)data.GetNode()).GetReference(label, data.GetCallContext());
                XElement aFuBookmarkXe = new XElement("Bookmark");
                _statusXmlFactory.AddStatus(aFuBookmarkXe, "AttributeStatus", new Velledex.CCS.Common.Status.Status(StatusCodes.CommonStatus.Good, StatusType.Good, false));
                // The output holds the resolved NodeId, Inline set to false, and a Bookmark that
                // carries a Good attribute status.
                XElement aFuImageXe = new XElement("Image",
                    new XAttribute("NodeId", reference.Target.NodeId),
                    new XElement("Inline", UidXml.BoolFalse),
                    aFuBookmarkXe);
                data.GetValueElement().Add(aFuImageXe);
            }
            else
            {
                // The status code is a format error, but its StatusType is Good. Nothing is
                // appended besides the status, and the error log takes the device id from the
                // node's access-control node.
                _statusXmlFactory.AddStatus(data.GetValueElement(), "ElementStatus", new Status(StatusCodes.InformationModelStatus.ResourceFilesElementFormatError, StatusType.Good, false));
                LogEntry log = new LogEntry(string.Format("Invalid XML (EmptyPath) building Image from Resource File for device: {0}", ((IConfigurationNode)data.GetNode()).AccessControlNode.SystemId), new List<string> { "Information Model", "ResourceFiles" }, TraceEventType.Error);
                logger.Log(log);
            }
        }
        else
        {
            _statusXmlFactory.AddStatus(data.GetValueElement(), "ElementStatus", new Status(StatusCodes.InformationModelStatus.ResourceFilesElementFormatError, StatusType.Good, false));
            LogEntry log = new LogEntry(string.Format("Invalid XML (Missing Path) building Image from Resource File for device: {0}", ((IConfigurationNode)data.GetNode()).AccessControlNode.SystemId), new List<string> { "Information Model", "ResourceFiles" }, TraceEventType.Error);
            logger.Log(log);
        }
    }
}
