 namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Address Mapping Memory Type
    /// </summary>
    public enum AddressMappingMemoryType
    {
        /// <summary>
        /// IX
        /// </summary>
        IX,

        /// <summary>
        /// IW
        /// </summary>
        IW,

        /// <summary>
        /// QX
        /// </summary>
        QX,

        /// <summary>
        /// QW
        /// </summary>
        QW,

        /// <summary>
        /// SB
        /// </summary>
        SB,

        /// <summary>
        /// Input area (the header's IX size)
        /// </summary>
        INPUT,

        /// <summary>
        /// Output area (the header's QX size)
        /// </summary>
        OUTPUT,

        /// <summary>
        /// Data record area (the header's IW size)
        /// </summary>
        DATARECORD,

        /// <summary>
        /// Flag area (the header's QW size)
        /// </summary>
        FLAG,

        /// <summary>
        /// Temporary area (the header's SB size)
        /// </summary>
        TEMP
    }

    /// <summary>
    /// Address Mapping Operation
    /// </summary>
    public enum AddressMappingOpeartion
    {
        /// <summary>
        /// Load operation
        /// </summary>
        LOAD,

        /// <summary>
        /// Add operation
        /// </summary>
        ADD,

        /// <summary>
        /// sub operation
        /// </summary>
        SUB,

        /// <summary>
        /// multiply operation
        /// </summary>
        MUL,

        /// <summary>
        /// div operation
        /// </summary>
        DIV,

        /// <summary>
        /// truncate operation
        /// </summary>
        TRUNCATE,

        /// <summary>
        /// modulo operation
        /// </summary>
        MOD,

        /// <summary>
        /// hex to dec operation
        /// </summary>
        HEX_TO_DEC,

        /// <summary>
        /// dec to  hex operation
        /// </summary>
        DEC_TO_HEX,

        /// <summary>
        /// octal to dec operation
        /// </summary>
        OCT_TO_DEC,

        /// <summary>
        /// dec to octal operation
        /// </summary>
        DEC_TO_OCT,

        /// <summary>
        /// hex to octal operation
        /// </summary>
        HEX_TO_OCT,

        /// <summary>
        /// OCT_TO_HEX operation
        /// </summary>
        OCT_TO_HEX,

        /// <summary>
        /// NOP operation
        /// </summary>
        NOP,

        NONE = LOAD,

        SUBT = SUB,

        FLOORR = TRUNCATE
    }
}
