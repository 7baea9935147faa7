namespace IXRIFEN.MIO.View
{
    /// <summary>
    /// Messenger tokens; a receiver registers for the same text as a string.
    /// </summary>
    public enum MessengerEnums
    {
        OpenExistingProjectView,
        OpenSaveFileDialog,
        IOModuleSelected
    }

    /// <summary>
    /// Whether a load-cell module is switched to its user calibration mode or leaves it.
    /// </summary>
    public enum CalibrationModeOperation
    {
        Switch = 2,
        Exit = 4
    }

    /// <summary>
    /// The calibration point a load-cell module records.
    /// </summary>
    public enum CalibrateMode
    {
        Zero = 1,
        Span1 = 2,
        Span2 = 3
    }

    /// <summary>
    /// The calibration table a load-cell module reads back.
    /// </summary>
    public enum CalibrationDataTableType
    {
        FactoryCalibrationDataTable = 3
    }
}
