namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Member order sets the values; Data0 to Data9 are consecutive, so Data0 + n gives the nth
    /// data line for n from 0 to 9.
    /// </summary>
    public enum LineTypeEnum
    {
        LowLimit,
        LowLowLimit,
        HighLimit, 
        HighHighLimit,
        Transparent,
        Data0,
        Data1,
        Data2,
        Data3,
        Data4,
        Data5,
        Data6,
        Data7,
        Data8,
        Data9,
        Block,
        DataItem,
        Line,
        List,
        Menu,
        VariableChart,
        Collection,
        Method,
        Refresh,
        Unit,
        Wao,
        ItemArray,
        VariableGrid,
        Waveform,
        Image,
        Default,
    }
}
