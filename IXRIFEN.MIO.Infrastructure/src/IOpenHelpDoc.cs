using System;

namespace IXRIFEN.MIO.Infrastructure
{
    /// <summary>
    /// Request object to open a help document
    /// </summary>
    public class OpenHelpDoc
    {
        /// <summary>
        /// Gets or sets the callback notification object
        /// </summary>
        public Action<OpenHelpDocCallback> OpenHelpDocReceived { get; set; }

        /// <summary>
        /// Intialize OpenHelpDoc
        /// </summary>
        /// <param name="OpenHelpDocReceived">Open help document callback</param>
        public OpenHelpDoc(Action<OpenHelpDocCallback> OpenHelpDocReceived)
        {
            // The callback is stored and may be null.
            this.OpenHelpDocReceived = OpenHelpDocReceived;
        }
    }

    /// <summary>
    /// Open help document Callback Object
    /// </summary>
    public class OpenHelpDocCallback
    {
        /// <summary>
        /// Page Number
        /// </summary>
        public int PageNo;
        
        /// <summary>
        /// File Path
        /// </summary>
        public string FilePath;
    }

}
