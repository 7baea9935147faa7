using System;

namespace IXRIFEN.CommComponent
{
    /// <summary>
    /// Output Task Type 
    /// </summary>
    public enum OutputType
    {
        /// <summary>
        /// Output Task Substitution
        /// </summary>
        QX = 1,
        /// <summary>
        /// Output Force Task
        /// </summary>
        QY = 2
    }
}
