namespace CyvaTra
{
    /// <summary>
    /// Start result the analysis bridges return to the native dialogs: the values of IAStartError,
    /// then SpreadsheetNotFound when the analysis has no workbook (or no engine for the handle).
    /// </summary>
    public enum AnalysisStartError
    {
        OK,
        NoInputs,
        NoOutputs,
        PrepareFailed,
        Other,
        SpreadsheetNotFound
    }
}
