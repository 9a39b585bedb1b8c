/*
 * Maps an action XML element to an action type. Elements whose names match one of the fixed
 * action-list names map to that type. Elements with no parent, or whose parent is a recognised
 * container element, are treated as methods. Any other element is logged as an error and reported
 * as Unknown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;

public class ActionTypeResolver : IActionTypeReader
{
    private readonly IList<string> _parentNames;
    private readonly IDictionary<string, ActionTypeEnum> _actionTypes;
    private readonly ILogger _logger;

    public ActionTypeResolver(ILogger logger)
    {
        // Parent names become namespace-free XNames when compared, so a parent element in an XML
        // namespace never matches.
        _parentNames = new List<string> { "Menu", "Window", "Group", "Page", "Dialog", "Table", "Link" };
        // Keys are matched against the element name's string form, which includes any namespace in
        // braces, so namespaced elements fall through to the parent check.
        _actionTypes = new Dictionary<string, ActionTypeEnum>
        {
            { "PreReadActions", ActionTypeEnum.PreReadActions },
            { "PostReadActions", ActionTypeEnum.PostReadActions },
            { "PreEditActions", ActionTypeEnum.PreEdit },
            { "PostEditActions", ActionTypeEnum.PostEdit },
            { "RefreshActions", ActionTypeEnum.RefreshActions },
            { "InitActions", ActionTypeEnum.InitActions },
            { "ExitActions", ActionTypeEnum.ExitActions }
        };
        _logger = logger;
    }

    public ActionTypeEnum ReadActionType(XElement element)
    {
        // Unknown is returned only when neither rule applies; the error log is then the caller's
        // only other signal.
        var actionType = ActionTypeEnum.Unknown;

        if (_actionTypes.ContainsKey(element.Name.ToString()))
        {
            actionType = _actionTypes[element.Name.ToString()];
        }
        else if (element.Parent == null || _parentNames.Any(parentName => parentName == element.Parent.Name))
        {
            actionType = ActionTypeEnum.Method;
        }
        else
        {
            var logEntry = new LogEntry("Unknown action type.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            // The offending element itself is attached, so the log entry shows where the
            // unrecognised action sits.
            logEntry.ExtendedProperties.Add("PlaceToInsert", element);
            _logger.Log(logEntry);
        }

        return actionType;
    }
}
