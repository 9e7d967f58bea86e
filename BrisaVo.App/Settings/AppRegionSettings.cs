/*
 * Defines chart kinds captioned by Description attributes, and three choices for the quadrant
 * split point.
 */
using System.ComponentModel;

namespace BrisaVo.App.Settings
{
    public enum ChartTypes
    {
        [Description("Average Pressure")]
        AveragePressure = 0,
        [Description("Center of Pressure Position")]
        CogPosition = 1,
        [Description("Total Force")]
        Weight = 2,
        /// <summary>
        /// Values after Weight are implicit and continue from 2, so AvgPressureToPsi is 3 and
        /// SteadyFrames is 6.
        /// </summary>
        [Description("Average Pressure - PSI")]
        AvgPressureToPsi,
        [Description("Dispersion Index")]
        DispersionIndex,
        [Description("Foot Print")]
        FootPrint,
        [Description("Steady Frames")]
        SteadyFrames
    }

    public enum QuadrantsSplitPoint
    {
        CenterOfGravity, CenterOfDevice, PressureBoxCenter
    }

}
