using Golf.Model.Sessions;

namespace Golf.Views.BigSizePitcherStatistic;

/// <summary>
/// Arguments for the statistic pop-up; the view model casts its Arguments to this type when loaded.
/// </summary>
public class BigSizePitcherStatisticArgs : BaseControlView.ShowArgs
{
    public ISession Session { get; set; }
}
