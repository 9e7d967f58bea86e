/*
 * Chooses how many seconds of the session the chart shows, kept within the configured minimum and
 * maximum.
 */
namespace Golf.Chart.Balance {

    using Golf.Acts;
    using Golf.Model.Configs;
    using Golf.Model.Sessions;

    internal class ZoomCalculator {

        public double GetDefaultVisibleDuration(ISession session)
        {
            var durationSec = session.GetDurationInSec();
            var defaultDurationSec = GolfConfig.Chart.VisibleDurationDefault;

            // A session longer than the minimum and shorter than the default is shown whole;
            // otherwise the default is used. With minimum 2 and default 10, a 6 s session gives 6,
            // while 1 s or 30 s gives 10.
            return durationSec > GolfConfig.Chart.VisibleDurationMin && durationSec < defaultDurationSec
                ? durationSec
                : defaultDurationSec;
        }

        public double CalcVisibleDuration(ChartChangeZoomCommand command, double currentDuration)
        {
            double duration;
            // Zoom in multiplies the span by 1.1 and zoom out by 0.9. An act with neither flag
            // resets to the default without clamping.
            if (command.ZoomIn)
                duration = currentDuration * 1.1;
            else if (command.ZoomOut)
                duration = currentDuration * 0.9;
            else
                return GolfConfig.Chart.VisibleDurationDefault;

            return CheckMinMax(duration);
        }

        private double CheckMinMax(double duration)
        {
            if (duration > GolfConfig.Chart.VisibleDurationMax)
                return GolfConfig.Chart.VisibleDurationMax;

            if (duration < GolfConfig.Chart.VisibleDurationMin)
                return GolfConfig.Chart.VisibleDurationMin;

            return duration;
        }
    }
}
