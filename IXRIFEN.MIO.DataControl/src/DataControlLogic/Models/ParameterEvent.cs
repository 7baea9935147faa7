using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Download events of a catalogue parameter (Parameter.DownloadEvent).
    /// </summary>
    public static class ParameterEvent
    {
        /// <summary>
        /// Downloaded always, as ParameterDownloadEvent.Always.
        /// </summary>
        public const int DownLoad = (int)ParameterDownloadEvent.Always;
    }
}
