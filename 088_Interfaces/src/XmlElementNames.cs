/// <summary>
/// Collects XML element names as string constants, so that each use site refers to one shared value
/// instead of repeating a literal. Because they are const, each value is compiled into every
/// assembly that uses it, so changing a value means rebuilding those callers.
/// </summary>
public static class XmlElementNames
{
	/// <summary>
	/// The upper-case names from ID through FACEPLATE are separate from the mixed-case names below.
	/// XML names match case-sensitively, so the case of each value must be kept exactly as written.
	/// </summary>
	public const string Id = "ID";

	public const string Config = "CONFIG";

	public const string Status = "STATUS";

	public const string Fail = "FAIL";

	public const string Maint = "MAINT";

	public const string Advisory = "ADVISORY";

	public const string Faceplate = "FACEPLATE";

	public const string DeviceDescription = "DeviceDescription";

	public const string Protocol = "Protocol";

	public const string StringTable = "StringTable";

	public const string StringInformation = "StringInformation";

	public const string Value = "Value";

	public const string Caption = "Caption";

	public const string Displays = "Displays";

	public const string Display = "Display";

	public const string Block = "Block";

	public const string Index = "Index";

	public const string Items = "Items";

	public const string Text = "Text";

	public const string ColumnBreak = "ColumnBreak";

	public const string RowBreak = "RowBreak";

	public const string Parameter = "Parameter";

	public const string DisplayLabel = "DisplayLabel";

	public const string DisplayUnits = "DisplayUnits";

	public const string Review = "Review";

	public const string Methods = "Methods";

	public const string ShortLabel = "ShortLabel";

	public const string LongLabel = "LongLabel";

	public const string NormalLongLabel = "NormalLongLabel";

	public const string SymbolName = "SymbolName";

	public const string Chart = "Chart";

	/// <summary>
	/// Singular and plural pairs such as Source and Sources, or Display and Displays, are distinct
	/// names, and using one in place of the other matches a different element.
	/// </summary>
	public const string Sources = "Sources";

	public const string Source = "Source";

	public const string VerticalAxis = "VerticalAxis";

	public const string MinimumValue = "MinimumValue";

	public const string MaximumValue = "MaximumValue";

	public const string Units = "Units";

	public const string ChartType = "ChartType";

	public const string Group = "Group";

	public const string Label = "Label";

	public const string Image = "Image";

	public const string Path = "Path";

	public const string Parameters = "Parameters";

	public const string VerticalBar = "VeriticalBar";

	public const string GaugeType = "GaugeType";
}
