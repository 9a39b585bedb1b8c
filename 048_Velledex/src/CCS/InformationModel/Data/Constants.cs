/*
 * Gathers shared string names for the information model into nested static classes: UidXml holds
 * names such as UidLayoutInformation, Menu and Window, Attributes holds attribute names such as
 * NodeId, BrowsePath and Value, and BrowseNames holds names such as DeviceSet, Objects and
 * root_menu. The outer class adds a path separator, boolean text, a default language and a root
 * system id. Most members are const, so their literals are copied into every compiled caller, and
 * a changed value reaches a caller only when that caller is rebuilt. True, False, BoolTrue and
 * BoolFalse are fields read at run time instead. Several strings occur in more than one class with
 * identical text, so a raw string compares equal to each of those constants.
 */
using System;

namespace Velledex.CCS.InformationModel.Data
{
    public static class Constants
    {
        /// <summary>
        /// Typed as string, not char, so code that splits or joins on it has to use the
        /// string-typed overloads.
        /// </summary>
        public const string RelativePathSeparator = "/";

        /// <summary>
        /// bool.TrueString is a static readonly field, not a compile-time constant, so True and
        /// False cannot be const; they hold "True" and "False", which bool.Parse accepts regardless
        /// of case.
        /// </summary>
        public static readonly string True = bool.TrueString;
        public static readonly string False = bool.FalseString;

        /// <summary>
        /// A two-letter language code with no region part, so it is "en" and not a culture name
        /// such as "en-US".
        /// </summary>
        public const string DefaultLanguageName = "en";

        /// <summary>
        /// The angle brackets are part of the text; string equality is ordinal and case-sensitive
        /// by default, so a match needs the brackets too.
        /// </summary>
        public const string RootSystemId = "<<Root>>";

        /// <summary>
        /// Most values equal their field names; many share text with Attributes members (NodeId,
        /// Label, Units, Handling, Visibility), so either constant matches the same string.
        /// </summary>
        public static class UidXml
        {
            public const string UidLayoutInformation = "UidLayoutInformation";
            public const string UidRequest = "UidRequest";
            public const string Menu = "Menu";
            public const string Items = "Items";
            public const string ColumnBreak = "ColumnBreak";
            public const string RowBreak = "RowBreak";
            public const string Window = "Window";
            public const string Group = "Group";
            public const string Page = "Page";
            public const string Dialog = "Dialog";
            public const string Table = "Table";
            public const string Validity = "Validity";
            public const string WriteAsOne = "WriteAsOne";
            public const string ConstantItem = "ConstantItem";
            public const string Chart = "Chart";
            public const string Source = "Source";
            public const string Grid = "Grid";
            public const string Sources = "Sources";
            public const string Vectors = "Vectors";
            public const string MemberParameters = "MemberParameters";
            public const string Axis = "Axis";
            public const string HorizontalAxis = "HorizontalAxis";
            public const string VerticalAxis = "VerticalAxis";
            public const string Vector = "Vector";
            public const string AttributeStatus = "AttributeStatus";
            public const string ElementStatus = "ElementStatus";
            public const string Image = "Image";
            public const string EditDisplay = "EditDisplay";
            public const string DisplayItems = "DisplayItems";
            public const string EditItems = "EditItems";
            public const string Link = "Link";
            public const string Graph = "Graph";
            public const string Waveforms = "Waveforms";
            public const string DataPoints = "DataPoints";
            public const string KeyPoints = "KeyPoints";
            /// <summary>
            /// The field is WaveformXy but the text ends in capital XY, and WaveformYt holds
            /// WaveformYT, while Xy and Yt below use a lower-case y; a case-sensitive match needs
            /// the exact form.
            /// </summary>
            public const string WaveformXy = "WaveformXY";
            public const string WaveformYt = "WaveformYT";
            public const string WaveformHorizontal = "WaveformHorizontal";
            public const string WaveformVertical = "WaveformVertical";
            public const string XValues = "XValues";
            public const string YValues = "YValues";
            public const string Xy = "Xy";
            public const string Yt = "Yt";
            public const string Horizontal = "Horizontal";
            public const string Vertical = "Vertical";
            public const string TableOverride = "TableOverride";
            public const string Plugin = "Plugin";
            public const string DisplayValue = "DisplayValue";
            public const string DisplayLabel = "DisplayLabel";
            public const string DisplayUnits = "DisplayUnits";
            public const string Review = "Review";
            public const string Inline = "Inline";
            public const string IsCollection = "IsCollection";
            public const string VariableType = "VariableType";
            public const string Parameter = "Parameter";
            public const string MemberParameter = "MemberParameter";
            public const string NodeId = "NodeId";
            public const string Emphasis = "Emphasis";
            public const string LineType = "LineType";
            public const string LineColor = "LineColor";
            /// <summary>
            /// This class uses MinimumValue and MaximumValue, while Attributes uses the shorter
            /// MinValue and MaxValue, so the two sets of bounds names are not interchangeable.
            /// </summary>
            public const string MinimumValue = "MinimumValue";
            public const string MaximumValue = "MaximumValue";
            public const string Scaling = "Scaling";
            public const string Units = "Units";
            public const string Orientation = "Orientation";
            public const string Handling = "Handling";
            public const string ChartType = "ChartType";
            public const string Length = "Length";
            public const string CycleTime = "CycleTime";
            public const string Height = "Height";
            public const string Width = "Width";
            public const string Label = "Label";
            public const string Help = "Help";
            public const string Description = "Description";
            public const string WaveFormType = "WaveFormType";
            public const string NumberOfPoints = "NumberOfPoints";
            public const string XIncrement = "XIncrement";
            public const string XInitial = "XInitial";
            public const string MemberName = "MemberName";
            public const string MemberHelp = "MemberHelp";
            public const string MemberDescription = "MemberDescription";
            public const string ItemId = "ItemId";
            public const string Visibility = "Visibility";

            /// <summary>
            /// A static field copied from Constants.True when UidXml is first initialized; as it is
            /// not a compile-time constant, it cannot serve as a switch case label or an attribute
            /// argument, unlike the const members around it.
            /// </summary>
            public static string BoolTrue = Constants.True;
            public static string BoolFalse = Constants.False;

            /// <summary>
            /// Action is the singular name; every other member of this group ends in Actions, with
            /// a Pre or Post edit, read or write prefix or a Refresh, Init or Exit prefix.
            /// </summary>
            public const string Action = "Action";
            public const string PreEditActions = "PreEditActions";
            public const string PostEditActions = "PostEditActions";
            public const string PreReadActions = "PreReadActions";
            public const string PostReadActions = "PostReadActions";
            public const string PreWriteActions = "PreWriteActions";
            public const string PostWriteActions = "PostWriteActions";
            public const string RefreshActions = "RefreshActions";
            public const string InitActions = "InitActions";
            public const string ExitActions = "ExitActions";
        }

        /// <summary>
        /// Attribute name strings; most values equal their field names, with the exceptions noted
        /// below.
        /// </summary>
        public static class Attributes
        {
            public const string NodeId = "NodeId";
            public const string BrowseName = "BrowseName";
            public const string BrowsePath = "BrowsePath";
            public const string TypeDefinition = "TypeDefinition";

            public const string DdInformation = "DdInformation";
            /// <summary>
            /// FgLabel and Label both hold "Label", so either field yields the same attribute name.
            /// </summary>
            public const string FgLabel = "Label";
            public const string Name = "Name";
            public const string SystemId = "SystemId";
            public const string EditModeState = "EditModeState";
            public const string ScanDeviceProgress = "ScanDeviceProgress";
            public const string VariableType = "VariableType";
            public const string Value = "Value";
            public const string IsCritical = "IsCritical";
            public const string Handling = "Handling";
            public const string IsModified = "IsModified";
            public const string Help = "Help";
            public const string MenuStyle = "MenuStyle";
            public const string IsLoopWarningVariable = "IsLoopWarningVariable";
            public const string IsFactoryProtectedVariable = "IsFactoryProtectedVariable";
            public const string LockStatus = "LockStatus";

            public const string Class = "Class";
            public const string ItemId = "ItemId";
            public const string Validity = "Validity";
            public const string Label = "Label";
            public const string ShortLabel = "ShortLabel";
            public const string Units = "Units";
            public const string ScalingFactor = "ScalingFactor";
            public const string ListOfRanges = "ListOfRanges";
            public const string DisplayFormat = "DisplayFormat";
            public const string EditFormat = "EditFormat";
            public const string Size = "Size";
            public const string EnumeratedItemSet = "EnumeratedItemSet";
            public const string EnumeratedItemValue = "EnumeratedItemValue";
            public const string BitEnumeratedItemSet = "BitEnumeratedItemSet";
            public const string BitEnumeratedItem = "BitEnumeratedItem";
            public const string IndexedReferenceArrayDescriptions = "IndexedReferenceArrayDescriptions";
            public const string Description = "Description";
            public const string IndexedItemType = "IndexedItemType";
            public const string ChartType = "ChartType";
            public const string Length = "Length";
            public const string CycleTime = "CycleTime";
            public const string Height = "Height";
            public const string Width = "Width";
            public const string Emphasis = "Emphasis";
            public const string LineColor = "LineColor";
            /// <summary>
            /// These differ from UidXml.MinimumValue and MaximumValue; ViewMin and ViewMax further
            /// down are separate names again.
            /// </summary>
            public const string MinValue = "MinValue";
            public const string MaxValue = "MaxValue";
            public const string Scaling = "Scaling";
            public const string Orientation = "Orientation";
            public const string ImagePath = "ImagePath";
            public const string ImageData = "ImageData";
            public const string WriteAsOneRelations = "WriteAsOneRelations";
            public const string LineType = "LineType";
            public const string HasLink = "HasLink";
            public const string WaveFormType = "WaveFormType";
            public const string NumberOfPoints = "NumberOfPoints";
            public const string XIncrement = "XIncrement";
            public const string XInitial = "XInitial";
            public const string ViewMin = "ViewMin";
            public const string ViewMax = "ViewMax";
            public const string CanDownload = "CanDownload";

            public const string ModifiedVariableList = "ModifiedVariableList";
            /// <summary>
            /// GetBookmark and Bookmark are distinct strings; Bookmark has the same text as
            /// BrowseNames.Bookmark.
            /// </summary>
            public const string GetBookmark = "GetBookmark";
            public const string Bookmark = "Bookmark";
            public const string Uuid = "Uuid";
            public const string Visibility = "Visibility";
            public const string IndexedItemName = "IndexedItemName";
            public const string UnscaledValue = "UnscaledValue";
            public const string UnscaledListOfRanges = "UnscaledListOfRanges";
            public const string ValueRank = "ValueRank";
            public const string ArrayDimensions = "ArrayDimensions";
            public const string DataType = "DataType";
            public const string BlockType = "BlockType";
            public const string BlockIndex = "BlockIndex";
            public const string RelativeBrowsePath = "RelativeBrowsePath";
            public const string IsMarkedForBulkTransfer = "IsMarkedForBulkTransfer";
            public const string ModifiedBulkEditList = "ModifiedBulkEditList";

            /// <summary>
            /// Only these three action names appear in Attributes; the read, write, init and exit
            /// action names exist only in UidXml.
            /// </summary>
            public const string PreEditActions = "PreEditActions";
            public const string PostEditActions = "PostEditActions";
            public const string RefreshActions = "RefreshActions";

            public const string RelationDominantParameters = "RelationDominantParameters";
            public const string RelationDependentParameters = "RelationDependentParameters";
            public const string ReferenceIdentifier = "ReferenceIdentifier";
            public const string ChildPrefix = "ChildPrefix";
        }

        /// <summary>
        /// Browse names of nodes and sets; most values are PascalCase and equal their field names,
        /// with the exceptions noted below.
        /// </summary>
        public static class BrowseNames
        {
            /// <summary>
            /// The field names end in TopLevelFgAlias, but the values are just Configure,
            /// ProcessVariables and Diagnostics.
            /// </summary>
            public const string ConfigureTopLevelFgAlias = "Configure";
            public const string ProcessVariablesTopLevelFgAlias = "ProcessVariables";
            public const string DiagnosticsTopLevelFgAlias = "Diagnostics";

            /// <summary>
            /// DefaultBlockMenu is PascalCase, while RootMenu and OfflineRootMenu hold lower-case
            /// text with underscores; exact matching has to keep that form.
            /// </summary>
            public const string DefaultBlockMenu = "DefaultBlockMenu";
            public const string RootMenu = "root_menu";
            public const string OfflineRootMenu = "offline_root_menu";

            public const string DeviceSet = "DeviceSet";
            public const string TemplateSet = "TemplateSet";
            public const string ParameterSet = "ParameterSet";
            public const string UnitRelationSet = "UnitRelationSet";
            public const string RefreshRelationSet = "RefreshRelationSet";
            public const string CriticalParameterSet = "CriticalParameterSet";
            /// <summary>
            /// The field is BlockSet but the text is "Blocks", unlike the other Set fields, whose
            /// text repeats the field name.
            /// </summary>
            public const string BlockSet = "Blocks";
            public const string BookmarkSet = "BookmarkSet";
            public const string Bookmark = "Bookmark";
            public const string ActionSet = "ActionSet";

            /// <summary>
            /// HistoricSet and Historic, at the end of this class, are two different strings.
            /// </summary>
            public const string HistoricSet = "HistoricSet";


            /// <summary>
            /// Holds "Root", which is a different string from Constants.RootSystemId because that
            /// one has angle brackets.
            /// </summary>
            public const string RootNode = "Root";
            public const string Objects = "Objects";
            public const string Offline = "Offline";
            public const string Online = "Online";

            public const string Current = "Current";
            public const string Edit = "Edit";
            public const string NonEdit = "NonEdit";

            /// <summary>
            /// The field is Uid but the text is all capitals, so comparing against "Uid" does not
            /// match.
            /// </summary>
            public const string Uid = "UID";
            public const string Link = "Link";
            public const string DeviceIcon = "DeviceIcon";

            /// <summary>
            /// Each of these names adds a Resource prefix to a top-level alias or to DeviceIcon;
            /// the prefix is part of the literal, not added at run time.
            /// </summary>
            public const string ResourceConfigureMenu = "ResourceConfigureMenu";
            public const string ResourceDiagnosticsMenu = "ResourceDiagnosticsMenu";
            public const string ResourceProcessVariablesMenu = "ResourceProcessVariablesMenu";
            public const string ResourceDeviceIcon = "ResourceDeviceIcon";
            public const string Historic = "Historic";
        }
    }
}
