/*
 * Paints centre-of-gravity overlays for one video frame onto a bitmap: the player's point, leg and
 * inside-leg points with their joining lines, optional movement arrows, a trail around a labelled
 * session frame, and that frame's own point. Draw is the entry point. It reads the per-frame
 * points from the formula pack, applies the half-pixel shift and the mirror flips in frame
 * coordinates, then calls the Draw* helpers in a fixed order, so later overlays paint over earlier
 * ones. Every helper maps frame coordinates to image pixels through ToScreen, which reads the
 * _dataFrame and _visiblePars fields that Draw stores, so the helpers only place shapes correctly
 * after Draw has set them. Flags from AppSetting decide which overlays appear, together with the
 * showVectorMovement argument.
 */
using Golf.Apps;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Golf.Bl.Formula;
using Golf.Model;
using Golf.Model.Sessions;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;
using Color = System.Drawing.Color;

namespace Golf.Player._2D.Cog
{
    /// <summary>
    /// Holds the preferences and formula pack for its whole lifetime, while the frame and view
    /// fields below are replaced on every Draw call.
    /// </summary>
    public class CogDrawerBatters
    {
        private readonly DrawPreferences2D _settings;
        private readonly IFormulaPack _formulaPack;
        /// <summary>
        /// Frame and view from the latest Draw call. ToScreen divides by this frame's Width and
        /// Height and offsets by this view's visible part, so both must be set before any marker,
        /// line or arrow is drawn.
        /// </summary>
        private IDataFrame _dataFrame;
        private ImageVisiblePars _visiblePars;

        public CogDrawerBatters(DrawPreferences2D settings, IFormulaPack formulaPack)
        {
            _settings = settings;
            _formulaPack = formulaPack;
        }

        /// <summary>
        /// Draws one arrow per tracked object, from its point in the previous frame to its point at
        /// position, with the two frames' points matched by list index. Flips use the same
        /// Width-minus-x and Height-minus-y mirror as Draw, but no half-pixel shift is applied
        /// here.
        /// </summary>
        private void DrawVectorMovement(IDataFrame frame, Image image, int position, ImageVisiblePars visiblePars, bool flipH, bool flipV)
        {
            {
                // Runs only for position 2 and above, so the previous frame index is at least 1.
                if (position - 1 > 0)
                {
                    int index;
                    List<PointD> previousCogs = _formulaPack.Get(position - 1).ObjectCogs;
                    List<PointD> currentCogs = _formulaPack.Get(position).ObjectCogs;
                    // Pairs are matched by index, so when the object count differs between the two
                    // frames no arrows are drawn at all.
                    if (previousCogs.Count == currentCogs.Count)
                    {
                        for (index = 0; index < previousCogs.Count; index++)
                        {
                            PointD start = new PointD(previousCogs[index].X, previousCogs[index].Y);
                            PointD end = new PointD(currentCogs[index].X, currentCogs[index].Y);
                            if (flipH)
                            {
                                start.X = frame.Width - start.X;
                                end.X = frame.Width - end.X;
                            }

                            if (flipV)
                            {
                                start.Y = frame.Height - start.Y;
                                end.Y = frame.Height - end.Y;
                            }

                            // Any endpoint with a negative coordinate after flipping skips that
                            // object only.
                            if (start.X < 0 || start.Y < 0 || end.X < 0 || end.Y < 0)
                            {
                                continue;
                            }

                            int minDistance;
                            // Both thresholds are read from application settings again for every
                            // object; an absent or non-integer value falls back to the default on
                            // the next line.
                            if (!int.TryParse(ConfigurationManager.AppSettings["ca8da8f8-2c3d-40d7-833d-3a90c73838ef"], out minDistance))
                            {
                                minDistance = -1;
                            }

                            int maxDistance;
                            if (!int.TryParse(ConfigurationManager.AppSettings["21630d79-f80a-42ec-8b61-4638ae438397"], out maxDistance))
                            {
                                maxDistance = 60000;
                            }

                            // The squared move length is compared with the settings divided by
                            // 1000, and both bounds are strict. With the fallbacks, -1 and 60000
                            // become -0.001 and 60: a move of (3, 4) has a squared length of 25
                            // and gets an arrow, while (6, 6) gives 72 and is skipped.
                            double distanceSquared = (end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y);
                            if (!(distanceSquared > minDistance / 1000d) || !(distanceSquared < maxDistance / 1000d))
                            {
                                continue;
                            }

                            // Lengthens the arrow to ten times the move plus 5 units in the move's
                            // direction on each axis. Example: a move of (2, -1) gives an end
                            // offset of (5 + 20, -5 - 10) = (25, -15). An axis with no movement
                            // keeps an offset of 0, because Math.Sign returns 0.
                            end.X = start.X + 5 * Math.Sign(end.X - start.X) + (end.X - start.X) * 10;
                            end.Y = start.Y + 5 * Math.Sign(end.Y - start.Y) + (end.Y - start.Y) * 10;
                            Color fillColor = Color.FromName(ConfigurationManager.AppSettings["2a68b075-2710-4c97-9df3-44815d623b42"]);
                            Color outlineColor = Color.FromName(ConfigurationManager.AppSettings["337cbbcd-d619-484f-b16f-20e57e0934a2"]);
                            DrawArrow(image, start, end, fillColor, outlineColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appearance of one round marker. Size is the inner fill diameter and Border is the ring
        /// width added on each side; both are in image pixels, because DrawMarker applies them
        /// around the already mapped centre.
        /// </summary>
        private struct MarkerStyle
        {
            public int Size;
            public int Border;
            public Color FillColor;
            public Color BorderColor;

            public MarkerStyle(int size, int border, Color fillColor, Color borderColor)
            {
                Size = size;
                Border = border;
                FillColor = fillColor;
                BorderColor = borderColor;
            }
        }

        /// <summary>
        /// The player point is the largest style: 20 px grey with a 1 px black ring. Leg and
        /// inside-leg points are 12 px, blue and red. The marked-frame point is 8 px with no ring,
        /// so its outer ellipse coincides with its fill.
        /// </summary>
        private MarkerStyle _playerCogStyle = new MarkerStyle(20, 1, Color.FromArgb(170, 169, 169), Color.Black);
        private MarkerStyle _legCogStyle = new MarkerStyle(12, 1, Color.FromArgb(0, 0, 255), Color.Black);
        private MarkerStyle _insideLegCogStyle = new MarkerStyle(12, 1, Color.FromArgb(225, 10, 10), Color.Black);
        private MarkerStyle _markedCogStyle = new MarkerStyle(8, 0, Color.FromArgb(156, 191, 21), Color.Black);

        /// <summary>
        /// Renders every enabled overlay for frame position onto bmp. f supplies the frame size
        /// used for flipping and screen mapping, vis supplies the visible part and display size,
        /// and session supplies the markers and frame count for the history overlays.
        /// </summary>
        public void Draw(ISession session, IDataFrame f, Image bmp, int position, ImageVisiblePars vis,
            bool flipH, bool flipV, bool showVectorMovement)
        {
            // Display flags are read once per call from a newly created AppSetting.
            Apps.AppSetting appSetting = AppSetting.Create();
            // These two fields must be set before any drawing helper runs, because ToScreen reads
            // them.
            _visiblePars = vis;
            _dataFrame = f;
            // Each point is cloned and then shifted by half a pixel, so the shift and the flips
            // below act on the Clone results rather than on the objects returned by Get. A null
            // point stays null, and the null checks below leave it untouched.
            PointD secondLegStart = _formulaPack.Get(position).SecondLegStart?.Clone();
            ShiftToPixelCenter(secondLegStart);
            PointD secondLegCog = _formulaPack.Get(position).SecondLegCog?.Clone();
            ShiftToPixelCenter(secondLegCog);
            PointD firstLegCog = _formulaPack.Get(position).FirstLegCog?.Clone();
            ShiftToPixelCenter(firstLegCog);
            PointD cog = _formulaPack.Get(position).Cog?.Clone();
            ShiftToPixelCenter(cog);
            List<PointD> gravityPoints = _formulaPack.Get(position).GravityPoints;
            // A null list stays null and a null entry stays null; ShiftToPixelCenter ignores null
            // entries.
            List<PointD> legCogs = gravityPoints?.Select(point => point?.Clone()).ToList();
            List<PointD> insideLegsCenters = _formulaPack.Get(position).InsideLegsCenters;
            List<PointD> insideLegCogs = insideLegsCenters?.Select(point => point?.Clone()).ToList();
            legCogs?.ForEach(ShiftToPixelCenter);
            insideLegCogs?.ForEach(ShiftToPixelCenter);
            // Mirroring happens after the half-pixel shift. With a Width of 640, a point at x 10
            // becomes 10.5 and then 629.5.
            if (flipH)
            {
                if (secondLegStart != null)
                {
                    secondLegStart.X = f.Width - secondLegStart.X;
                }

                if (secondLegCog != null)
                {
                    secondLegCog.X = f.Width - secondLegCog.X;
                }

                if (firstLegCog != null)
                {
                    firstLegCog.X = f.Width - firstLegCog.X;
                }

                if (cog != null)
                {
                    cog.X = f.Width - cog.X;
                }

                legCogs?.ForEach(point => point.X = f.Width - point.X);
                insideLegCogs?.ForEach(point => point.X = f.Width - point.X);
            }
            if (flipV)
            {
                if (secondLegStart != null)
                {
                    secondLegStart.Y = f.Height - secondLegStart.Y;
                }

                if (secondLegCog != null)
                {
                    secondLegCog.Y = f.Height - secondLegCog.Y;
                }

                if (firstLegCog != null)
                {
                    firstLegCog.Y = f.Height - firstLegCog.Y;
                }

                if (cog != null)
                {
                    cog.Y = f.Height - cog.Y;
                }

                legCogs?.ForEach(point => point.Y = f.Height - point.Y);
                insideLegCogs?.ForEach(point => point.Y = f.Height - point.Y);
            }

            // The joining line needs exactly 2 or 4 inside-leg points, drawn as pairs 0-1 and, for
            // 4 points, also 2-3. Any other count draws no line, but the markers below are still
            // drawn.
            if (appSetting.ShowInsideLegCoGLine && insideLegCogs != null)
            {
                if ((insideLegCogs.Count == 2 || insideLegCogs.Count == 4))
                {
                    DrawLine(bmp, insideLegCogs[0], insideLegCogs[1], Color.DeepPink, false);
                    if (insideLegCogs.Count == 4)
                    {
                        DrawLine(bmp, insideLegCogs[2], insideLegCogs[3], Color.DeepPink, false);
                    }
                }
            }

            PointD markedCog;
            int historyIndex, markerIndex;
            IList<Marker> markers, historyMarkers;
            int historyFrame, markedFrame;

            // Overlays are painted in call order, so the lines sit under the markers, and the
            // player point and marked point, painted last, lie over the rest.
            if (appSetting.ShowInsideLegCoG && insideLegCogs != null)
            {
                foreach (PointD insideLegCog in insideLegCogs)
                {
                    DrawInsideLegCog(bmp, insideLegCog);
                }
            }


            // The legs line is drawn only when there are exactly two leg points.
            if (appSetting.ShowLegsCoGLine && legCogs?.Count == 2)
            {
                DrawLine(bmp, legCogs[0], legCogs[1], Color.Blue, false);
            }

            if (appSetting.ShowLegsCoG && legCogs != null)
            {
                foreach (PointD legsCenter in legCogs)
                {
                    DrawLegCog(bmp, legsCenter);
                }
            }

            if (showVectorMovement)
            {
                DrawVectorMovement(f, bmp, position, vis, flipH, flipV);
            }

            // The trail is keyed to the frame of the first session marker carrying this label. If
            // no marker has the label, or its frame number is 0 or less, nothing is drawn.
            if (appSetting.ShowHistoryPlayerCoG)
            {
                historyMarkers = session.Markers;
                historyFrame = -1;

                if (historyMarkers.Count > 0)
                {
                    for (historyIndex = 0; historyIndex < historyMarkers.Count; historyIndex++)
                    {
                        if (historyMarkers[historyIndex].Label.Name == "сha5da944-084c-46ff-ba00-b10664c2fd86")
                        {
                            historyFrame = historyMarkers[historyIndex].FrameNo;

                            break;
                        }
                    }

                    if (historyFrame > 0)
                    {
                        DrawCogHistory(session, bmp, historyFrame, f, flipH, flipV);
                    }
                }
            }

            // Painted after the trail, so the current point stays on top of it; a null cog draws
            // nothing.
            if (appSetting.ShowPlayerCoG)
            {
                DrawPlayerCog(bmp, cog);
            }

            // Repeating the label search here places the marked frame's point after the current
            // player point, so it paints above it.
            if (appSetting.ShowHistoryPlayerCoG)
            {
                markers = session.Markers;
                markedFrame = -1;

                if (markers.Count > 0)
                {
                    for (markerIndex = 0; markerIndex < markers.Count; markerIndex++)
                    {
                        if (markers[markerIndex].Label.Name == "сha5da944-084c-46ff-ba00-b10664c2fd86")
                        {
                            markedFrame = markers[markerIndex].FrameNo;

                            break;
                        }
                    }

                    if (markedFrame > 0)
                    {
                        // Unlike the current frame's points, this point gets no half-pixel shift
                        // before mirroring.
                        markedCog = _formulaPack.Get(markedFrame).Cog?.Clone();

                        if (flipH && markedCog != null)
                        {
                            markedCog.X = f.Width - markedCog.X;
                        }

                        if (flipV && markedCog != null)
                        {
                            markedCog.Y = f.Height - markedCog.Y;
                        }

                        DrawMarkedCog(bmp, markedCog);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the CogTrue trail as grey 3 px segments, each from frame n to frame n + 1, where n
        /// = markedFrame - offset and offset runs from -70 to 129. For markedFrame 100 that covers
        /// n from 170 down to -29, of which only n from 1 up to FramesCount - 1 is used. A segment
        /// with either end null is skipped, so gaps in the trail stay open.
        /// </summary>
        private void DrawCogHistory(ISession session, Image image, int markedFrame, IDataFrame frame, bool flipH, bool flipV)
        {
            for (int offset = -70; offset < 130; offset++)
            {
                if (markedFrame - offset > 0 && markedFrame - offset < session.FramesCount)
                {
                    PointD start = _formulaPack.Get(markedFrame - offset).CogTrue?.Clone();
                    PointD end = _formulaPack.Get(markedFrame - offset + 1).CogTrue?.Clone();


                    if (start != null && end != null)
                    {
                        if (flipH)
                        {
                            start.X = frame.Width - start.X;
                            end.X = frame.Width - end.X;
                        }

                        if (flipV)
                        {
                            start.Y = frame.Height - start.Y;
                            end.Y = frame.Height - end.Y;
                        }

                        DrawThickLine(image, start, end, Color.FromArgb(100, 100, 100), false);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a point by half a unit on both axes, in place, so an integer coordinate lands in
        /// the middle of its pixel. A null point is ignored, so callers can pass optional points.
        /// </summary>
        private void ShiftToPixelCenter(PointD point)
        {
            if (point == null)
            {
                return;
            }

            point.X = point.X + 0.5;
            point.Y = point.Y + 0.5;
        }

        private void DrawMarkedCog(Image image, PointD point)
        {
            DrawMarker(image, point, _markedCogStyle.Size, _markedCogStyle.Border, _markedCogStyle.FillColor, _markedCogStyle.BorderColor);
        }

        private void DrawPlayerCog(Image image, PointD point)
        {
            DrawMarker(image, point, _playerCogStyle.Size, _playerCogStyle.Border, _playerCogStyle.FillColor, _playerCogStyle.BorderColor);
        }

        private void DrawLegCog(Image image, PointD point)
        {
            DrawMarker(image, point, _legCogStyle.Size, _legCogStyle.Border, _legCogStyle.FillColor, _legCogStyle.BorderColor);
        }

        private void DrawInsideLegCog(Image image, PointD point)
        {
            DrawMarker(image, point, _insideLegCogStyle.Size, _insideLegCogStyle.Border, _insideLegCogStyle.FillColor, _insideLegCogStyle.BorderColor);
        }

        /// <summary>
        /// Maps frame coordinates to image pixels: subtract the visible part's origin, scale by
        /// display size over frame size, then truncate to int. Example: with visible X 100, frame
        /// Width 1000 and display Width 500, a point at x 300 gives (300 - 100) / 1000 * 500 = 100.
        /// A null point yields (0, 0).
        /// </summary>
        private PointF ToScreen(PointD point)
        {
            if (point == null)
            {
                return PointF.Empty;
            }

            return new PointF(
                (int) ((point.X - _visiblePars.VisiblePartOfDataFrame.X) / _dataFrame.Width * _visiblePars.VizSize.Width),
                (int) ((point.Y - _visiblePars.VisiblePartOfDataFrame.Y) / _dataFrame.Height * _visiblePars.VizSize.Height)
            );
        }

        /// <summary>
        /// Paints a disc in two fills, both centred on the mapped point: first a borderColor disc
        /// of diameter size + 2 * border, then a fillColor disc of diameter size over it. For the
        /// player style, 20 and 1 give a 22 px ring disc offset by 11 from the centre and a 20 px
        /// fill offset by 10.
        /// </summary>
        private void DrawMarker(Image image, PointD point, float size, float border, Color fillColor, Color borderColor)
        {
            if (point == null)
            {
                return;
            }

            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                PointF center = ToScreen(point);
                // Centres to the left of or above the image are skipped; centres to the right or
                // below are still drawn and clipped by GDI+.
                if (center.X < 0 || center.Y < 0)
                {
                    return;
                }

                graphics.FillEllipse(
                    new SolidBrush(borderColor),
                    center.X - (size + border * 2) / 2,
                    center.Y - (size + border * 2) / 2,
                    size + border * 2,
                    size + border * 2
                );

                graphics.FillEllipse(
                    new SolidBrush(fillColor),
                    center.X - size / 2,
                    center.Y - size / 2,
                    size,
                    size
                );
            }
        }

        /// <summary>
        /// Both ends go through ToScreen, so a null end maps to (0, 0) rather than being skipped.
        /// Every call shown passes false for dotted.
        /// </summary>
        private void DrawLine(Image image, PointD start, PointD end, Color color, bool dotted)
        {
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                Pen pen;

                if (!dotted)
                {
                    pen = new Pen(color, 2);
                }
                else
                {
                    pen = new Pen(color, 2)
                    {
                        DashStyle = DashStyle.Dot
                    };
                }

                graphics.DrawLines(
                    pen,
                    new[]
                    {
                        ToScreen(start),
                        ToScreen(end)
                    }
                );
            }
        }

        /// <summary>
        /// Trail segments use a 3 px pen with high-quality pixel offsetting and set no smoothing
        /// mode, unlike DrawLine's anti-aliased 2 px lines.
        /// </summary>
        private void DrawThickLine(Image image, PointD start, PointD end, Color color, bool dotted)
        {
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.PageUnit = GraphicsUnit.Pixel;
                Pen pen = new Pen(color, 3);

                graphics.DrawLines(
                    pen,
                    new[]
                    {
                        ToScreen(start),
                        ToScreen(end)
                    }
                );
            }
        }

        /// <summary>
        /// Builds a six-point arrow outline: start, neck, wing, tip, wing, neck. Each wing pair is
        /// where the perpendicular to start-to-end, drawn through a base point, meets a circle
        /// around that base point. The quadratic below solves that intersection for x and takes y
        /// from the perpendicular line; a level shaft (dy 0) has an upright perpendicular at the
        /// base's x instead.
        /// </summary>
        private void DrawArrow(Image image, PointD start, PointD end, Color fillColor, Color outlineColor)
        {
            double dy, dx, lineOffset, baseY, baseX;
            PointF[] polygon;
            double quadraticA;
            Graphics graphics = Graphics.FromImage(image);

            try
            {
                polygon = new PointF[6];
                graphics.CompositingQuality = CompositingQuality.GammaCorrected;
                graphics.InterpolationMode = InterpolationMode.High;

                SolidBrush fillBrush = new SolidBrush(fillColor);
                Pen outlinePen = new Pen(outlineColor, 1);

                double startX = start.X;
                double startY = start.Y;
                double endX = end.X;
                double endY = end.Y;

                // Wing pair: the base point sits three quarters of the way from start to end, and
                // the circle's radius squared is the length squared over 32, so the radius is
                // about 0.18 of the shaft length.
                dx = endX - startX;
                dy = endY - startY;
                baseX = startX + 3 * dx / 4;
                baseY = startY + 3 * dy / 4;
                // lineOffset makes dx * x + dy * y + lineOffset = 0 the line through the base
                // point perpendicular to the shaft.
                lineOffset = -(dx * baseX + dy * baseY);
                double rootTerm, quadraticC, radiusSquared;
                radiusSquared = (dx * dx + dy * dy) / 32;
                // Substituting y = (-lineOffset - dx * x) / dy into the circle equation gives
                // quadraticA * x^2 + wingB * x + quadraticC = 0, and its two roots are the wing x
                // values.
                quadraticA = 1 + dx * dx / dy / dy;
                double wingB = -2 * baseX + 2 * dx * lineOffset / dy / dy + 2 * dx * baseY / dy;
                quadraticC = baseX * baseX + baseY * baseY + lineOffset * lineOffset / dy / dy + 2 * lineOffset * baseY / dy - radiusSquared;
                rootTerm = Math.Sqrt(wingB * wingB - 4 * quadraticA * quadraticC);
                double wingX1 = (-wingB + rootTerm) / (2 * quadraticA);
                double wingX2 = (-wingB - rootTerm) / (2 * quadraticA);
                double wingY1 = (-lineOffset - dx * wingX1) / dy;
                double wingY2 = (-lineOffset - dx * wingX2) / dy;
                // When dy is 0 the divisions above give non-finite values, and this line replaces
                // them. Example: start (0, 0) and end (32, 0) give base (24, 0) and radius
                // sqrt(1024 / 32) ≈ 5.66, so the wings are at (24, -5.66) and (24, 5.66).
                if (dy == 0) { wingX1 = wingX2 = baseX; wingY1 = baseY - Math.Sqrt(radiusSquared); wingY2 = baseY + Math.Sqrt(radiusSquared); }
                dx = endX - startX;
                dy = endY - startY;
                // Neck pair: the same construction at six sevenths of the shaft, with radius
                // squared equal to the length squared over 256, a sixteenth of the length. For the
                // same (0, 0) to (32, 0) arrow, the base is (27.43, 0) and the necks are (27.43,
                // -2) and (27.43, 2).
                baseX = startX + 6 * dx / 7;
                baseY = startY + 6 * dy / 7;
                lineOffset = -(dx * baseX + dy * baseY);
                radiusSquared = (dx * dx + dy * dy) / 256;
                quadraticA = 1 + dx * dx / dy / dy;
                double neckB = -2 * baseX + 2 * dx * lineOffset / dy / dy + 2 * dx * baseY / dy;
                quadraticC = baseX * baseX + baseY * baseY + lineOffset * lineOffset / dy / dy + 2 * lineOffset * baseY / dy - radiusSquared;
                rootTerm = Math.Sqrt(neckB * neckB - 4 * quadraticA * quadraticC);
                double neckX1 = (-neckB + rootTerm) / (2 * quadraticA);
                double neckX2 = (-neckB - rootTerm) / (2 * quadraticA);
                double neckY1 = (-lineOffset - dx * neckX1) / dy;
                double neckY2 = (-lineOffset - dx * neckX2) / dy;
                if (dy == 0) { neckX1 = neckX2 = baseX; neckY1 = baseY - Math.Sqrt(radiusSquared); neckY2 = baseY + Math.Sqrt(radiusSquared); }
                // Root 1 of each pair lies on one side of the shaft and root 2 on the other,
                // because both perpendiculars are parallel. The outline therefore walks up one
                // side, around the tip and back down. Points are mapped to the screen only here,
                // so the arrow scales with the view.
                polygon[0] = ToScreen(start);
                polygon[1] = ToScreen(new PointD(neckX1, neckY1));
                polygon[2] = ToScreen(new PointD(wingX1, wingY1));
                polygon[3] = ToScreen(end);
                polygon[4] = ToScreen(new PointD(wingX2, wingY2));
                polygon[5] = ToScreen(new PointD(neckX2, neckY2));
                // The fill is painted first and the 1 px outline over it, so the outline stays
                // visible.
                graphics.FillPolygon(fillBrush, polygon);
                graphics.DrawPolygon(outlinePen, polygon);
            }
            finally
            {
                // The Graphics is disposed even when drawing throws.
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }
    }
}
