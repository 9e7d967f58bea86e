/*
 * Outcomes of a swing analysis; the last four members are aliases sharing the values of the first
 * four.
 */
namespace Golf.Model.Analytics
{
    public enum SwingAnalyzeStatus
    {
        Ok,
        SessionIsShort,
        WeakPeak,
        UnsteadyBalance,
        Swing_lost,
        Swing_not_detected,
        Swing_not_separated,
        Success = Ok,
        ToShort = SessionIsShort,
        NoArm = WeakPeak,
        NoSpine = UnsteadyBalance
    }
}
