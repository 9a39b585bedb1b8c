using System;
using System.Collections.Generic;

namespace Velledex.CCS.Common.Data.ReferenceIdentifier
{
    /// <summary>
    /// Explicit numbers are stable identifiers, so new kinds go at the end instead of renumbering
    /// existing ones.
    /// </summary>
    public enum ItemTypeEnum
    {
        Unknown = 0,
        Configuration = 1,
        Blocks = 2,
        Menu = 3,
        Variable = 4,
        Record = 5,
        ValueArray = 6,
        List = 7,
        Parameters = 8,
        CriticalParameters = 9,
        ReferenceArrays = 10,
        Collection = 11,
        CollectionAsMenu = 12,
        ReferenceArray = 13,
        Items = 14,
        Members = 15,
        Elements = 16,
        Member = 17,
        Index = 18,
        Enumerations = 19,
        ColumnBreak = 20,
        RowBreak = 21,
        Constant = 22,
        Enumeration = 23,
        File = 24,
        MinMaxValues = 25,
        BitEnumerations = 26,
        Bit = 27,
        Actions = 28,
        PreReadActions = 29,
        PostReadActions = 30,
        PreWriteActions = 31,
        PostWriteActions = 32,
        PreEditActions = 33,
        PostEditActions = 34,
        RefreshActions = 35,
        InitActions = 36,
        ExitActions = 37,
        Action = 38,
        Axis = 39,
        Chart = 40,
        DataPointsXValues = 41,
        DataPointsYValues = 42,
        DisplayItems = 43,
        EditDisplay = 44,
        EditItems = 45,
        Graph = 46,
        Grid = 47,
        Image = 48,
        KeyPointsXValues = 49,
        KeyPointsYValues = 50,
        Link = 51,
        Source = 52,
        Vector = 53,
        Vectors = 54,
        WaveForm = 55,
        WriteAsOne = 56,
        WriteAsOnes = 57,
        XAxis = 58,
        YAxis = 59,
        WriteAsOneItems = 60,
        Block = 61,
        BlockIndex = 62,
        Collections = 63,
        UnitRelations = 64,
        RefreshRelations = 65,
        RelationDominantParameters = 66,
        RelationDependentParameters = 67,
        UnitRelation = 68,
        RefreshRelation = 69,
        Plugin = 70,
        DdTemplate = 71,
        DeviceIcon = 72,
        VariableList = 73,
        /// <summary>
        /// The AsMenu kinds (74 to 76, and 12) treat a data item as a menu, separate from its plain
        /// kind.
        /// </summary>
        RecordAsMenu = 74,
        ValueArrayAsMenu = 75,
        ListAsMenu = 76,
        Keyword = 77,
        // Key element kinds the CFF reader (010) looks for: the block index and the DD item of a static block.
        ValueAccessRes = 78,
        StaticBlock = 79
    }
}
