namespace Golf.Model.Analytics
{
    /// <summary>
    /// Any status other than Ok leaves every metric at its default.
    /// </summary>
    public enum SwingAnalyzeStatus
    {
        Ok,
        SessionIsShort,
        WeakPeak,
        UnsteadyBalance
    }
}
