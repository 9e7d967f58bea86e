using System;
using System.Drawing;
using System.Linq;
using BrisaVo.App;
using BrisaVo.App.Acts;
using Golf.Acts;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Chart.Balance;
using Golf.Chart.Intervals;
using Golf.DynamicMask;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Player._2D;
using Golf.Player._2D.Cog;
using Golf.Player.Score;
using Golf.Repo.Students;
using Xunit;
using Range = BrisaVo.App.Models.Range;

namespace Golf.Tests
{
    /// <summary>
    /// What the chart, 2D and score panels draw from a session's formula pack (the pack of the type the program starts
    /// with), as far as their classes hold no WPF type.
    /// </summary>
    [Collection("Di")]
    public class PanelTests : DataFolderTests
    {
        const int W = 16, H = 20;

        public PanelTests()
        {
            Di.RegisterInstance<IAppCurrent>(new PitcherApp());
            var student = new Student { FirstName = "Ann" };
            Get<IStudentRepository>().Save(student);
            GolfConfig.App.CurrentStudentId = student.Id;
        }

        /// <summary>Frames 100 ms apart; frame k gives cell (x, y) the pressure cell(k, x, y).</summary>
        static IFormulaPack Pack(int frames, Func<int, int, int, int> cell, out ISession session)
        {
            session = FormulaPackTests.Session(frames, 100, cell);
            var pack = new DynamicFormulaPack(AppCurrentType.Windows);
            pack.Init(session);
            pack.GetSessionValues();
            return pack;
        }

        /// <summary>From frame 1 on, a right foot in columns 13-15 and a left one stepping a column a frame from 0 to 2, 3 x 10 cells, 10 each.</summary>
        static IFormulaPack Steps(int frames, out ISession session) => Pack(frames, (k, x, y) =>
            k > 0 && y >= 5 && y < 15 && (x > 12 || x >= (k - 1) % 3 && x < (k - 1) % 3 + 3) ? 10 : 0, out session);

        static ChartRange Calc(ChartRangeCalculator calculator, ChartRange old, int frameNo, PlayerStatus status = PlayerStatus.Stopped, int shift = 0) =>
            calculator.Calc(new CalcChartPositionArgs { PlayerStatus = status, VisibleDurationSec = 4, CurrentFrameNo = frameNo, Shift = shift }, old);

        [Fact]
        public void TheChartWindowFollowsTheCurrentFrameOfASession()
        {
            var calculator = new ChartRangeCalculator(Steps(101, out _));

            var range = Calc(calculator, new ChartRange { CurrentFrameNo = -1 }, 0);
            Assert.Equal((new Range(0, 40), new Range(0, 40), 0.0, 4.0), (range.FrameRange, range.TheoreticalRange, range.TimeRange.From, range.TimeRange.To));

            // Seeking past the window's end moves it so the frame stays a tenth of the window from its end.
            range = Calc(calculator, range, 70);
            Assert.Equal((new Range(34, 74), 3.4, 7.4), (range.FrameRange, Math.Round(range.TimeRange.From, 6), Math.Round(range.TimeRange.To, 6)));

            // Recording keeps the current frame at the right edge, nine tenths of the window after the start.
            Assert.Equal(new Range(34, 70), Calc(calculator, new ChartRange(), 70, PlayerStatus.Recording).FrameRange);
            Assert.Equal(new Range(0, 20), Calc(calculator, new ChartRange(), 20, PlayerStatus.Recording).FrameRange);

            // Dragging the chart past frame 0 stops at it, the current frame a tenth of the window from the start.
            Assert.Equal(new Range(4, 44), Calc(calculator, range, 40, shift: -50).FrameRange);
        }

        [Fact]
        public void ZoomStepsAreATenthOfTheSpanWithinItsLimits()
        {
            var zoom = new ZoomCalculator();
            Steps(61, out var sixSeconds);
            Steps(201, out var twentySeconds);
            Assert.Equal((6.0, 10.0), (zoom.GetDefaultVisibleDuration(sixSeconds), zoom.GetDefaultVisibleDuration(twentySeconds)));

            double Zoom(IAct act, double span) => zoom.CalcVisibleDuration((ChartChangeZoomCommand) act, span);
            Assert.Equal((11.0, 9.0, 10.0), (Math.Round(Zoom(ChartChangeZoomCommand.CreateZoomIn(), 10), 6),
                Math.Round(Zoom(ChartChangeZoomCommand.CreateZoomOut(), 10), 6), Zoom(ChartChangeZoomCommand.CreateZoomDefault(), 3)));
            Assert.Equal((600.0, 1.0), (Zoom(ChartChangeZoomCommand.CreateZoomIn(), 590), Zoom(ChartChangeZoomCommand.CreateZoomOut(), 1)));
        }

        [Fact]
        public void TheCentreOfGravityHistoryMarksTheLastFramesCentres()
        {
            var pack = Steps(10, out _);
            var vis = new ImageVisiblePars(new Rectangle(0, 0, W, H), new Rectangle(0, 0, 8 * W, 8 * H), new Size(8 * W, 8 * H))
                { SizeOfDataFrame = new Size(W, H), UnitDrawSize = new SizeF(8, 8) };
            var image = new int[64 * W * H];

            // Frames 1..3 have their centres at x 7.5, 8, 8.5, y 9.5: 3 x 3 dots from there, 8 pixels a cell (and 4 lower).
            new CogHistoryDrawer(2, pack).DrawLine(image, vis, 3);
            var gray = Color.Gray.ToArgb();
            Assert.Equal(from y in Enumerable.Range(80, 3) from x in new[] { 60, 61, 62, 64, 65, 66, 68, 69, 70 } select y * 8 * W + x,
                Enumerable.Range(0, image.Length).Where(i => image[i] == gray));

            // Fewer than three frames (frame 0 holds no centre) mark nothing.
            image = new int[64 * W * H];
            new CogHistoryDrawer(2, pack).DrawLine(image, vis, 1);
            Assert.All(image, pixel => Assert.Equal(0, pixel));

            // Seen from column 8 on, the centre at 7.5 lies left of the image: its dot is not drawn at the end of the row above.
            vis = new ImageVisiblePars(new Rectangle(8, 0, W, H), new Rectangle(0, 0, 8 * W, 8 * H), new Size(8 * W, 8 * H))
                { SizeOfDataFrame = new Size(W, H), UnitDrawSize = new SizeF(8, 8) };
            image = new int[64 * W * H];
            new CogHistoryDrawer(2, pack).DrawLine(image, vis, 3);
            Assert.Equal(from y in Enumerable.Range(80, 3) from x in new[] { 0, 1, 2, 4, 5, 6 } select y * 8 * W + x,
                Enumerable.Range(0, image.Length).Where(i => image[i] == gray));
        }

        [Fact]
        public void TheScoreShowsTheBalanceAnglesAndStanceOfTheFrame()
        {
            // A left foot slanting from columns 0-2 to 3-5 (10 a cell), a right one straight in columns 13-15 (20 a cell).
            var pack = Pack(3, (k, x, y) => y < 5 || y >= 15 ? 0 : x >= (y - 5) / 3 && x < (y - 5) / 3 + 3 ? 10 : x > 12 ? 20 : 0, out _);
            var frame = pack.Get(2);
            var score = new ScoreViewModel();

            score.ShowPercent(pack.GetByFrameNoOrLast(2).DispersionIndexLeft, false, frame.RightAngle, frame.LeftAngle, frame.Distance);
            Assert.Equal((33, 67, "108°", "90°", "Distance: 0′ 11″"), (score.LeftRate, score.RightRate, score.LeftAngle, score.RightAngle, score.Distance));

            // A board turned round swaps the sides.
            score.ShowPercent(frame.DispersionIndexLeft, true, frame.RightAngle, frame.LeftAngle, 30);
            Assert.Equal((67, 33, "90°", "108°", "Distance: 2′ 6″"), (score.LeftRate, score.RightRate, score.LeftAngle, score.RightAngle, score.Distance));
        }
    }

    /// <summary>The ticks of the chart's axes.</summary>
    public class ChartAxisTests
    {
        [Fact]
        public void AnAxisIsSplitIntoLabelledMajorAndFiveMinorStepsOfTheProgramsDistributors()
        {
            var time = new AxisDistributorGenerator().Generate(1e-5, 2e-5, 5e-5);
            var ticks = new ChartAxisIntervalSplitter().Split(0, 4, 500, time);

            Assert.Equal(21, ticks.Count);
            Assert.Equal(Enumerable.Range(0, 21).Select(i => i * 25), ticks.Select(t => t.PositionInPx));
            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, ticks.Where(t => t.IsMajor).Select(t => t.Label));
            Assert.All(ticks.Where(t => !t.IsMajor), t => Assert.Equal("", t.Label));
        }

        [Fact]
        public void TheStepComesClosestToTheIdealCountAndTheFirstTickToTheMinimum()
        {
            var distributors = new AxisDistributorGenerator().Generate(1, 2, 5);
            Assert.Equal(new[] { 1.0, 2, 5, 10, 20, 50 }, distributors.Take(6));
            var splitter = new ChartAxisIntervalSplitter();

            // 97 over 500 px wants 4 major steps: 20 (4.85) is closer than 50 (1.94); minor steps of 4 from 4, 5 px in.
            var ticks = splitter.Split(3, 100, 500, distributors);
            Assert.Equal((25, 5), (ticks.Count, ticks[0].PositionInPx));
            Assert.Equal(new[] { "20", "40", "60", "80", "100" }, ticks.Where(t => t.IsMajor).Select(t => t.Label));

            // A short axis wants one step; an empty range gets no ticks.
            Assert.Equal(new[] { "0", "100" }, splitter.Split(0, 100, 150, distributors).Where(t => t.IsMajor).Select(t => t.Label));
            Assert.Empty(splitter.Split(5, 5, 500, distributors));
        }
    }

    /// <summary>The pixel font the 2D image prints pressure values with.</summary>
    public class PixelFontTests
    {
        [Fact]
        public void ADigitIsPrintedBlackIntoTheImageAndCutAtItsEdge()
        {
            var font = Symbol.getSymbols(Symbol.SmallFont6);
            var seven = font[Symbol.getAlphabetInd('7')];
            Assert.Equal((4, 2), (seven.getWidth(), font[Symbol.getAlphabetInd('.')].getWidth()));

            // "###|..#|.#.|.#.|.#." two columns in from the left of a 4 x 5 image: its last column falls outside.
            var image = Enumerable.Repeat((byte) 9, 4 * 5 * 4).ToArray();
            seven.PrintSymbol(image, 4, 5, 2, 0);
            var ink = Enumerable.Range(0, 20).Where(p => image.Skip(p * 4).Take(4).SequenceEqual(new byte[] { 0, 0, 0, 255 }));
            Assert.Equal(new[] { 2, 3, 11, 15, 19 }, ink);
            Assert.Equal(4 * 15, image.Count(b => b == 9));
        }
    }
}
