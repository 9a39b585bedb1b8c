using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>"Chart".</summary>
    [Serializable]
    public class ChartT : SubUidElementT
    {
        /// <summary>"ChartType".</summary>
        public ValueOrStatusT ChartType { get; set; }

        /// <summary>"Length".</summary>
        public ValueOrStatusT Length { get; set; }

        /// <summary>"CycleTime".</summary>
        public ValueOrStatusT CycleTime { get; set; }

        /// <summary>"Height".</summary>
        public ValueOrStatusT Height { get; set; }

        /// <summary>"Width".</summary>
        public ValueOrStatusT Width { get; set; }

        /// <summary>"Sources".</summary>
        public SourceListT Sources { get; set; }

        /// <summary>The chart type, its status, or null.</summary>
        public object GetChartType() => ChartType?.GetEnumValue<ChartTypeEnum>();

        /// <summary>The length, its status, or null.</summary>
        public object GetLength() => Length?.GetValue<int>();

        /// <summary>The cycle time, its status, or null.</summary>
        public object GetCycleTime() => CycleTime?.GetValue<uint>();

        /// <summary>The height, its status, or null.</summary>
        public object GetHeight() => Height?.GetEnumValue<HeightAndWidthEnum>();

        /// <summary>The width, its status, or null.</summary>
        public object GetWidth() => Width?.GetEnumValue<HeightAndWidthEnum>();

        /// <summary>The sources, or null when there are none.</summary>
        public object GetSourceList() => Sources?.FlattenItems();
    }

    /// <summary>"Grid".</summary>
    [Serializable]
    public class GridT : SubUidElementT
    {
        /// <summary>"Handling".</summary>
        public ValueOrStatusT Handling { get; set; }

        /// <summary>"Orientation".</summary>
        public ValueOrStatusT Orientation { get; set; }

        /// <summary>"Height".</summary>
        public ValueOrStatusT Height { get; set; }

        /// <summary>"Width".</summary>
        public ValueOrStatusT Width { get; set; }

        /// <summary>"Vectors".</summary>
        public VectorListT Vectors { get; set; }

        /// <summary>The handling, its status, or null.</summary>
        public object GetHandling() => Handling?.GetEnumValue<AttributeHandlingEnum>();

        /// <summary>The orientation, its status, or null.</summary>
        public object GetOrientation() => Orientation?.GetEnumValue<OrientationEnum>();

        /// <summary>The height, its status, or null.</summary>
        public object GetHeight() => Height?.GetEnumValue<HeightAndWidthEnum>();

        /// <summary>The width, its status, or null.</summary>
        public object GetWidth() => Width?.GetEnumValue<HeightAndWidthEnum>();

        /// <summary>The vectors, or null when there are none.</summary>
        public object GetVectorList() => Vectors?.FlattenItems();
    }

    /// <summary>"Parameter": a variable shown in a layout.</summary>
    [Serializable]
    public class ParameterT : SubUidT
    {
        /// <summary>Creates an empty element, as XmlSerializer does.</summary>
        public ParameterT()
        {
        }

        /// <summary>Creates an element from an existing one.</summary>
        public ParameterT(ParameterT cloneExisting) : base(cloneExisting)
        {
            if (cloneExisting != null)
            {
                VariableType = cloneExisting.VariableType;
                DisplayLabel = cloneExisting.DisplayLabel;
                DisplayValue = cloneExisting.DisplayValue;
                DisplayUnits = cloneExisting.DisplayUnits;
            }
        }

        /// <summary>"VariableType".</summary>
        public ValueOrStatusT VariableType { get; set; }

        /// <summary>"DisplayLabel".</summary>
        public ValueOrStatusT DisplayLabel { get; set; }

        /// <summary>"DisplayValue".</summary>
        public ValueOrStatusT DisplayValue { get; set; }

        /// <summary>"DisplayUnits".</summary>
        public ValueOrStatusT DisplayUnits { get; set; }

        /// <summary>The variable type, its status, or null.</summary>
        public object GetVariableType() => VariableType?.GetEnumValue<VariableTypeEnum>();

        /// <summary>Whether the label is shown, its status, or null.</summary>
        public object GetDisplayLabel() => DisplayLabel?.GetValue<bool>();

        /// <summary>Whether the value is shown, its status, or null.</summary>
        public object GetDisplayValue() => DisplayValue?.GetValue<bool>();

        /// <summary>Whether the units are shown, its status, or null.</summary>
        public object GetDisplayUnits() => DisplayUnits?.GetValue<bool>();
    }

    /// <summary>"MemberParameter": a member of a record or collection shown in a layout.</summary>
    [Serializable]
    public class MemberParameterT : ParameterT
    {
        /// <summary>Creates an empty element, as XmlSerializer does.</summary>
        public MemberParameterT()
        {
        }

        /// <summary>Creates an element from an existing one.</summary>
        public MemberParameterT(MemberParameterT cloneExisting) : base(cloneExisting)
        {
            if (cloneExisting != null)
            {
                Label = cloneExisting.Label;
                Help = cloneExisting.Help;
                MemberHelp = cloneExisting.MemberHelp;
                MemberDescription = cloneExisting.MemberDescription;
            }
        }

        /// <summary>"Label".</summary>
        public StringOrStatusT Label { get; set; }

        /// <summary>"Help".</summary>
        public StringOrStatusT Help { get; set; }

        /// <summary>"MemberHelp".</summary>
        public StringOrStatusT MemberHelp { get; set; }

        /// <summary>"MemberDescription".</summary>
        public StringOrStatusT MemberDescription { get; set; }

        /// <summary>The label, its status, or null.</summary>
        public object GetLabel() => Label?.GetValue();

        /// <summary>The help, its status, or null.</summary>
        public object GetHelp() => Help?.GetValue();

        /// <summary>The member help, its status, or null.</summary>
        public object GetMemberHelp() => MemberHelp?.GetValue();

        /// <summary>The member description, its status, or null.</summary>
        public object GetMemberDescription() => MemberDescription?.GetValue();
    }

    /// <summary>"Action": a method the layout can run.</summary>
    [Serializable]
    public class ActionT : SubUidT
    {
        /// <summary>The node id of the action.</summary>
        public object GetNodeIds() => GetNodeIdString();

        /// <summary>"Bookmark".</summary>
        public BookmarkDataOrStatusT Bookmark { get; set; }

        /// <summary>The bookmark, its status, or null.</summary>
        public object GetBookmark() => Bookmark?.GetValue();
    }

    /// <summary>"Plugin".</summary>
    [Serializable]
    public class PluginT : SubUidT
    {
    }

    /// <summary>"Image".</summary>
    [Serializable]
    public class ImageT : SubUidT
    {
        /// <summary>"Inline".</summary>
        public ValueOrStatusT Inline { get; set; }

        /// <summary>"Bookmark".</summary>
        public BookmarkDataOrStatusT Bookmark { get; set; }

        /// <summary>Whether the image is shown inline, its status, or null.</summary>
        public object GetInline() => Inline?.GetValue<bool>();

        /// <summary>The bookmark, its status, or null.</summary>
        public object GetBookmark() => Bookmark?.GetValue();
    }

    /// <summary>"Axis".</summary>
    [Serializable]
    public class AxisT : SubUidT
    {
    }

    /// <summary>"Link": a link to another layout element.</summary>
    [Serializable]
    public class LinkT : LinkItemT
    {
    }

    /// <summary>"RowBreak".</summary>
    [Serializable]
    public class RowBreakT : ParameterItem
    {
    }

    /// <summary>"ColumnBreak".</summary>
    [Serializable]
    public class ColumnBreakT : ParameterItem
    {
    }

    /// <summary>"ConstantItem" in a layout: a fixed text.</summary>
    [Serializable]
    public class TextT : StringOrStatusT
    {
        /// <summary>The text, or its status.</summary>
        public object GetTextObject() => GetValue();
    }

    /// <summary>"Source": one data source of a chart.</summary>
    [Serializable]
    public class SourceT : SubUidElementT
    {
        /// <summary>"Emphasis".</summary>
        public ValueOrStatusT Emphasis { get; set; }

        /// <summary>"LineColor".</summary>
        public ValueOrStatusT LineColor { get; set; }

        /// <summary>"LineType".</summary>
        public ValueOrStatusT LineType { get; set; }

        /// <summary>"VerticalAxis".</summary>
        public HorizontalVerticalAxisT VerticalAxis { get; set; }

        /// <summary>"InitActions".</summary>
        public ActionListT InitActions { get; set; }

        /// <summary>"RefreshActions".</summary>
        public ActionListT RefreshActions { get; set; }

        /// <summary>"ExitActions".</summary>
        public ActionListT ExitActions { get; set; }

        /// <summary>"MemberParameters".</summary>
        public MemberParameterListT MemberParameters { get; set; }

        /// <summary>"MemberName".</summary>
        public StringOrStatusT MemberName { get; set; }

        /// <summary>"MemberHelp".</summary>
        public StringOrStatusT MemberHelp { get; set; }

        /// <summary>"MemberDescription".</summary>
        public StringOrStatusT MemberDescription { get; set; }

        /// <summary>The emphasis flag, its status, or null.</summary>
        public object GetEmphasisObject() => Emphasis?.GetValue<bool>();

        /// <summary>The line color, its status, or null.</summary>
        public object GetLineColorObject() => LineColor?.GetValue<uint>();

        /// <summary>The line type, its status, or null.</summary>
        public object GetLineTypeObject() => LineType?.GetEnumValue<LineTypeEnum>();

        /// <summary>The axis record, its status record, or null.</summary>
        public object GetVerticalAxisObject() => VerticalAxis?.Item;

        /// <summary>The init actions, or null.</summary>
        public object GetInitActionsObject() => InitActions?.FlattenItems();

        /// <summary>The refresh actions, or null.</summary>
        public object GetRefreshActionsObject() => RefreshActions?.FlattenItems();

        /// <summary>The exit actions, or null.</summary>
        public object GetExitActionsObject() => ExitActions?.FlattenItems();

        /// <summary>The member parameters, or null.</summary>
        public object GetMemberParametersObject() => MemberParameters?.FlattenItems();

        /// <summary>The member name, its status, or null.</summary>
        public object GetNameObject() => MemberName?.GetValue();

        /// <summary>The member help, its status, or null.</summary>
        public object GetMemberHelpObject() => MemberHelp?.GetValue();

        /// <summary>The member description, its status, or null.</summary>
        public object GetMemberDescriptionObject() => MemberDescription?.GetValue();
    }
}
