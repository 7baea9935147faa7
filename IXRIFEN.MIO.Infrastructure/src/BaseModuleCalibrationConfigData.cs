namespace IXRIFEN.MIO.Infrastructure
{
    using System.Xml.Serialization;

    /// <summary>
    /// Enum Calibration channel
    /// </summary>
    public enum CalibrationChannel
    {
        /// <summary>
        /// CH0
        /// </summary>
        CH0 = 1,

        /// <summary>
        /// CH1
        /// </summary>
        CH1,

        /// <summary>
        /// No channel chosen
        /// </summary>
        NONE = 0,

        CH_1 = CH0
    }

    /// <summary>
    /// Enum Calibration method
    /// </summary>
    public enum CalibrationMethod
    {
        /// <summary>
        /// WithStdWGT2PTs
        /// </summary>
        WithStdWGT2PTs = 1,

        /// <summary>
        /// WithStdWGT3PTs
        /// </summary>
        WithStdWGT3PTs,

        /// <summary>
        /// WithoutWeight
        /// </summary>
        WithoutWeight,

        /// <summary>
        /// RestoreFactoryCalibration
        /// </summary>
        RestoreFactoryCalibration,

        CalibrationWithStandardWeightAfterConfiguringTwoPoints = WithStdWGT2PTs,
        TwoPoint = WithStdWGT2PTs,
        CalibrationWithStandardWeightAfterConfiguringThreePoints = WithStdWGT3PTs,
        ThreePoint = WithStdWGT3PTs,
        CalibrationWithoutWeight = WithoutWeight
    }

    /// <summary>
    /// Calibration Mode
    /// </summary>
    public enum CalibrationMode : byte
    {
        /// <summary>
        /// Hardware Mode
        /// </summary>
        Hardware = 0x01,

        /// <summary>
        /// user Mode
        /// </summary>
        User = 0x02,

        /// <summary>
        /// factory Mode
        /// </summary>
        Factory = 0x03,

        /// <summary>
        /// exit Mode
        /// </summary>
        Exit = 0x04
    }

    /// <summary>
    /// Calibration Points
    /// </summary>
    public enum CalibrationPoint : byte
    {
        /// <summary>
        /// Zero Point
        /// </summary>
        ZeroPoint = 0x01,

        /// <summary>
        /// Span1 Point
        /// </summary>
        Span1Point = 0x02,

        /// <summary>
        /// Span2 Point
        /// </summary>
        Span2Point = 0x03
    }
}
