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
        /// Names of the mapping files for the same areas: input (IX), output (QX), data record (IW),
        /// flag (QW) and temporary (SB).
        /// </summary>
        INPUT = IX,
        OUTPUT = QX,
        DATARECORD = IW,
        FLAG = QW,
        TEMP = SB
    }

    /// <summary>
    /// Address Mapping Operation. Each other name stands right after the member it names, so that ToString gives
    /// the member's own name.
    /// </summary>
    public enum AddressMappingOpeartion
    {
        /// <summary>
        /// Load operation
        /// </summary>
        LOAD,
        NONE = LOAD,

        /// <summary>
        /// Add operation
        /// </summary>
        ADD,

        /// <summary>
        /// sub operation
        /// </summary>
        SUB,
        SUBT = SUB,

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
        FLOORR = TRUNCATE,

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
        NOP
    }
}
