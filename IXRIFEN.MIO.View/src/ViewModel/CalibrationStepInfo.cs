/*
 * Holds one calibration step's settings as plain strings: an operation, data to write, acknowledge
 * and error addresses, and optional force targets.
 */
namespace IXRIFEN.MIO.View.ViewModel
{
    public class CalibrationStepInfo
    {
        public string Operation { get; set; }
        public string DataToWrite { get; set; }
        public string AckChAddr { get; set; }
        public string AckChBitAddr { get; set; }
        public string ErrorBit { get; set; }
        public string ErrorAddr { get; set; }
        /// <summary>
        /// Unlike the other properties, which start as null, both force-target properties start as
        /// empty strings.
        /// </summary>
        public string ForceToChAddr { get; set; } = string.Empty;
        public string ForceToChBitAddr { get; set; } = string.Empty;
    }
}
