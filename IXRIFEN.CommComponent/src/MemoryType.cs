/*
 * Memory area codes for the memory read and write services. The values are explicit from 1 and fit
 * in one byte, so reordering members keeps their numbers.
 */
using System;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Type of Memory to Read
    /// </summary>
    public enum MemoryType : byte
    {
        Header_Diagnostic_Information = 1,
        Slot_Diagnostic_Information = 2,
        Input_Bit_Data_IX = 3,
        Input_Word_Data_IW = 4,
        Output_Bit_Data_QX = 5,
        Output_Word_Data_QW = 6,
        Direct_Physical_Memory = 7,
        Status_Bytes = 8
    }
}
