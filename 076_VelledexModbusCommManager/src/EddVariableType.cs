namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents an eddVariableType enum.
    /// </summary>
    public enum EddVariableType
    {
        /// <summary>
        /// Holds the value of eddVT_BOOLEAN enum.
        /// </summary>
        EDD_VT_BOOLEAN = 1,

        /// <summary>
        /// Holds the value of eddVT_DOUBLE enum.
        /// </summary>
        EDD_VT_DOUBLE,

        /// <summary>
        /// Holds the value of eddVT_FLOAT enum.
        /// </summary>
        EDD_VT_FLOAT,

        /// <summary>
        /// Holds the value of eddVT_INTEGER enum.
        /// </summary>
        EDD_VT_INTEGER,

        /// <summary>
        /// Holds the value of eddVT_UNSIGNED enum.
        /// </summary>
        EDD_VT_UNSIGNED,

        /// <summary>
        /// These members have no explicit values, so each one is one greater than the one before
        /// it. Inserting or reordering members shifts every later value.
        /// </summary>
        EDD_VT_EDD_DATE,
        EDD_VT_DATE_AND_TIME,
        EDD_VT_DURATION,
        EDD_VT_TIME,
        EDD_VT_TIME_VALUE,
        EDD_VT_BIT_ENUMERATED,
        EDD_VT_ENUMERATED,
        EDD_VT_ASCII,
        EDD_VT_BITSTRING,
        EDD_VT_EUC,
        EDD_VT_OCTETSTRING,
        EDD_VT_PACKED_ASCII,
        EDD_VT_PASSWORD,
        EDD_VT_VISIBLESTRING
    }
}
