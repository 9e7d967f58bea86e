/*
 * Draws centre-of-gravity markers for one frame onto an image. Per-frame points come from the
 * formula pack by frame position; they are cloned, moved half a unit, mirrored on request, mapped
 * to screen coordinates and painted as dots, connecting lines, a trace and movement arrows. Draw
 * is the only public entry and must run first, because it stores the frame and visible-area values
 * that every helper's ToScreen conversion reads. Flags read from AppSetting on each call decide
 * which layers appear, and later layers are painted over earlier ones. Each drawing primitive
 * opens its own Graphics on the image and disposes it.
 */
using Golf.Apps;
using Golf.Model.Sessions;
using BrisaVo.App.Models;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;

namespace Golf.Player._2D.Cog
{
    public class CogDrawerGolf
    {
        private readonly DrawPreferences2D settings;
        /// <summary>
        /// Source of per-frame results; Get is called with frame positions, and every point taken
        /// from it goes through Clone before it is edited.
        /// </summary>
        private readonly Golf.Bl.Formula.IFormulaPack formulaPack;

        /// <summary>
        /// Set at the start of Draw and read by ToScreen, which divides by the frame's width and
        /// height and scales by the visible parameters, so both must be set before any helper
        /// draws.
        /// </summary>
        private IDataFrame dataFrame;
        private ImageVisiblePars visiblePars;

        /// <summary>
        /// Each style holds a diameter, a border width, a fill and a border colour; the player dot
        /// is 20 pixels with a 1-pixel black ring, so 22 across in all, and the history dot has no
        /// ring.
        /// </summary>
        private PointStyle playerCogStyle = new PointStyle(20, 1, Color.FromArgb(170, 169, 169), Color.Black);
        private PointStyle legCogStyle = new PointStyle(12, 1, Color.FromArgb(0, 0, 255), Color.Black);
        private PointStyle insideLegCogStyle = new PointStyle(12, 1, Color.FromArgb(225, 10, 10), Color.Black);
        private PointStyle historyCogStyle = new PointStyle(8, 0, Color.FromArgb(156, 191, 21), Color.Black);

        public CogDrawerGolf(DrawPreferences2D settings, Golf.Bl.Formula.IFormulaPack formulaPack)
        {
            this.settings = settings;
            this.formulaPack = formulaPack;
        }

        /// <summary>
        /// Draws one arrow per tracked object, from its centre in the previous frame toward its
        /// centre in this frame, with the step exaggerated tenfold. Objects are matched by list
        /// index, so nothing is drawn unless both frames report the same number of centres.
        /// </summary>
        private void DrawVectorMovement(IDataFrame frame, Image image, int position, ImageVisiblePars vis, bool flipH, bool flipV)
        {
            // Needs a position of at least 2, so the previous frame is never frame 0 or below.
            if (position - 1 > 0)
            {
                var prev = this.formulaPack.Get(position - 1).ObjectCogs;
                var current = this.formulaPack.Get(position).ObjectCogs;
                if (prev.Count == current.Count)
                {
                    for (int i = 0; i < prev.Count; i++)
                    {
                        var prevPoint = new PointD(prev[i].X, prev[i].Y);
                        var currentPoint = new PointD(current[i].X, current[i].Y);
                        if (flipH)
                        {
                            prevPoint.X = frame.Width - prevPoint.X;
                            currentPoint.X = frame.Width - currentPoint.X;
                        }
                        if (flipV)
                        {
                            prevPoint.Y = frame.Height - prevPoint.Y;
                            currentPoint.Y = frame.Height - currentPoint.Y;
                        }
                        // If either end lands at a negative coordinate after mirroring, that
                        // object's arrow is skipped.
                        if (prevPoint.X >= 0 && prevPoint.Y >= 0 && currentPoint.X >= 0 && currentPoint.Y >= 0)
                        {
                            // When a bound's setting is missing or not an integer, the lower
                            // bound falls back to -1 and the upper to 60000.
                            if (!int.TryParse(ConfigurationManager.AppSettings["MinDistanceBetweenCirclesCm"], out int minDistance)) minDistance = -1;
                            if (!int.TryParse(ConfigurationManager.AppSettings["MaxDistanceBetweenCirclesCm"], out int maxDistance)) maxDistance = 60000;

                            // The squared step, in frame units, is compared with each bound
                            // divided by 1000. With the defaults the open range is -0.001 to 60,
                            // so any step shorter than about 7.7 units passes, a zero step
                            // included.
                            var distanceSquared = (currentPoint.X - prevPoint.X) * (currentPoint.X - prevPoint.X) + (currentPoint.Y - prevPoint.Y) * (currentPoint.Y - prevPoint.Y);
                            if (distanceSquared > minDistance / 1000.0 && distanceSquared < maxDistance / 1000.0)
                            {
                                // The tip is pushed 5 units further along each axis and the step
                                // is scaled by 10. Example: prev (100,100) and current (102,99)
                                // give a tip at (125,85). On an axis with no movement Math.Sign is
                                // 0, so that coordinate stays at prev.
                                currentPoint.X = prevPoint.X + 5 * Math.Sign(currentPoint.X - prevPoint.X) + (currentPoint.X - prevPoint.X) * 10;
                                currentPoint.Y = prevPoint.Y + 5 * Math.Sign(currentPoint.Y - prevPoint.Y) + (currentPoint.Y - prevPoint.Y) * 10;

                                // Both colours are looked up by name in the app settings for every
                                // arrow drawn.
                                Color fillColor = Color.FromName(ConfigurationManager.AppSettings["TraceColorMax"]);
                                Color borderColor = Color.FromName(ConfigurationManager.AppSettings["TraceColorMin"]);
                                this.DrawArrow(image, prevPoint, currentPoint, fillColor, borderColor);
                            }


                        }
                    }
                }
            }

        }

        /// <summary>
        /// Paints every enabled layer for the frame at position onto bmp. The order is inside-leg
        /// lines and dots, leg line and dots, movement arrows, history trace, player dot, then the
        /// marked-frame dot, so later layers cover earlier ones.
        /// </summary>
        public void Draw(ISession session, IDataFrame f, Image bmp, int position, ImageVisiblePars vis, bool flipH, bool flipV, bool showVectorMovement)
        {
            // Display flags are read again on every call rather than cached in the drawer.
            AppSetting preferences = AppSetting.Create();

            this.visiblePars = vis;

            this.dataFrame = f;
            // Each point goes through Clone before the half-unit shift and mirroring, so those
            // edits land on the clones. A missing point stays null and the null checks below skip
            // it.
            var secondLegStart = this.formulaPack.Get(position).SecondLegStart?.Clone();
            this.ShiftToPixelCenter(secondLegStart);

            var secondLegCog = this.formulaPack.Get(position).SecondLegCog?.Clone();
            this.ShiftToPixelCenter(secondLegCog);

            var firstLegCog = this.formulaPack.Get(position).FirstLegCog?.Clone();
            this.ShiftToPixelCenter(firstLegCog);

            var cog = this.formulaPack.Get(position).Cog?.Clone();
            this.ShiftToPixelCenter(cog);

            // The null-conditional Select keeps a missing list null; otherwise each element is
            // cloned into a new list.
            var gravityPoints = this.formulaPack.Get(position).GravityPoints?.Select(x => x.Clone()).ToList();

            var insideLegCogs = this.formulaPack.Get(position).InsideLegsCenters?.Select(x => x.Clone()).ToList();

            gravityPoints?.ForEach(p => this.ShiftToPixelCenter(p));
            insideLegCogs?.ForEach(p => this.ShiftToPixelCenter(p));

            // Mirroring uses x' = Width - x after the shift. For a width of 640, a point at 100
            // (100.5 after the shift) moves to 539.5.
            if (flipH)
            {
                if (secondLegStart != null) secondLegStart.X = this.dataFrame.Width - secondLegStart.X;
                if (secondLegCog != null) secondLegCog.X = this.dataFrame.Width - secondLegCog.X;
                if (firstLegCog != null) firstLegCog.X = this.dataFrame.Width - firstLegCog.X;
                if (cog != null) cog.X = this.dataFrame.Width - cog.X;
                gravityPoints?.ForEach(p => p.X = this.dataFrame.Width - p.X);
                insideLegCogs?.ForEach(p => p.X = this.dataFrame.Width - p.X);
            }

            if (flipV)
            {
                if (secondLegStart != null) secondLegStart.Y = this.dataFrame.Height - secondLegStart.Y;
                if (secondLegCog != null) secondLegCog.Y = this.dataFrame.Height - secondLegCog.Y;
                if (firstLegCog != null) firstLegCog.Y = this.dataFrame.Height - firstLegCog.Y;
                if (cog != null) cog.Y = this.dataFrame.Height - cog.Y;
                gravityPoints?.ForEach(p => p.Y = this.dataFrame.Height - p.Y);
                insideLegCogs?.ForEach(p => p.Y = this.dataFrame.Height - p.Y);
            }

            // The pink connector needs exactly 2 or 4 inside-leg centres and joins them as pairs
            // 0-1 and 2-3. The dots below are drawn for any count.
            if (preferences.ShowInsideLegCoGLine && insideLegCogs != null && (insideLegCogs.Count == 2 || insideLegCogs.Count == 4))
            {
                this.DrawLine(bmp, insideLegCogs[0], insideLegCogs[1], Color.DeepPink, false);

                if (insideLegCogs.Count == 4)
                {
                    this.DrawLine(bmp, insideLegCogs[2], insideLegCogs[3], Color.DeepPink, false);
                }
            }

            if (preferences.ShowInsideLegCoG && insideLegCogs != null)
            {
                foreach (PointD d in insideLegCogs)
                {
                    this.DrawInsideLegCog(bmp, d);
                }
            }

            // The blue leg line is drawn only when there are exactly two leg centres.
            if (preferences.ShowLegsCoGLine && gravityPoints?.Count == 2)
            {
                this.DrawLine(bmp, gravityPoints[0], gravityPoints[1], Color.Blue, false);
            }

            if (preferences.ShowLegsCoG && gravityPoints != null)
            {
                foreach (PointD g in gravityPoints)
                {
                    this.DrawLegCog(bmp, g);
                }
            }

            if (showVectorMovement)
            {
                DrawVectorMovement(f, bmp, position, vis, flipH, flipV);
            }

            // The first marker labelled StartOFBallFlight gives the frame the trace is centred on.
            // If no marker has that label, or its frame number is 0, no trace is drawn.
            if (preferences.ShowHistoryPlayerCoG)
            {
                IList<Golf.Model.Marker> markers = session.Markers;
                int markedFrame = -1;
                if (markers.Count > 0)
                {
                    for (int i = 0; i < markers.Count; i++)
                    {
                        if (markers[i].Label.Name == "StartOFBallFlight")
                        {
                            markedFrame = markers[i].FrameNo;
                            break;
                        }
                    }
                    if (markedFrame > 0)
                    {
                        this.DrawCogTrace(session, bmp, markedFrame, f, flipH, flipV);
                    }
                }
            }

            // Painted after the trace, so the current dot sits on top of it.
            if (preferences.ShowPlayerCoG)
            {
                this.DrawPlayerCog(bmp, cog);
            }

            // The same marker search is repeated so that the marked frame's dot is painted after,
            // and over, the current player dot. That Cog is mirrored but not moved by half a unit.
            if (preferences.ShowHistoryPlayerCoG)
            {
                IList<Golf.Model.Marker> markers = session.Markers;
                int markedFrame = -1;
                if (markers.Count > 0)
                {
                    for (int i = 0; i < markers.Count; i++)
                    {
                        if (markers[i].Label.Name == "StartOFBallFlight")
                        {
                            markedFrame = markers[i].FrameNo;
                            break;
                        }
                    }
                    if (markedFrame > 0)
                    {
                        PointD markedCog = this.formulaPack.Get(markedFrame).Cog?.Clone();
                        if (flipH && markedCog != null) markedCog.X = f.Width - markedCog.X;
                        if (flipV && markedCog != null) markedCog.Y = f.Height - markedCog.Y;
                        this.DrawHistoryCog(bmp, markedCog);
                    }
                }

            }
        }

        /// <summary>
        /// Joins CogTrue of each frame k to that of frame k+1 in grey, for k from position-129 up
        /// to position+70, keeping only frames above 0 and below FramesCount. Example: position 100
        /// gives k from 1 to 170 when the session is long enough. Points are mirrored but not moved
        /// by half a unit.
        /// </summary>
        private void DrawCogTrace(ISession session, Image image, int position, IDataFrame frame, bool flipH, bool flipV)
        {
            for (int i = -70; i < 130; i++)
            {
                if (position - i > 0 && position - i < session.FramesCount)
                {
                    var start = this.formulaPack.Get(position - i).CogTrue?.Clone();
                    var end = this.formulaPack.Get(position - i + 1).CogTrue?.Clone();
                    // A segment is skipped when either of its frames has no CogTrue.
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

                        this.DrawTraceLine(image, start, end, Color.FromArgb(100, 100, 100), false);
                    }
                }
            }
        }

        /// <summary>
        /// The four wrappers differ only in the PointStyle they hand to DrawPoint.
        /// </summary>
        private void DrawHistoryCog(Image image, PointD point)
        {
            this.DrawPoint(image, point, this.historyCogStyle.Size, this.historyCogStyle.BorderWidth, this.historyCogStyle.FillColor, this.historyCogStyle.BorderColor);
        }

        private void DrawPlayerCog(Image image, PointD point)
        {
            this.DrawPoint(image, point, this.playerCogStyle.Size, this.playerCogStyle.BorderWidth, this.playerCogStyle.FillColor, this.playerCogStyle.BorderColor);
        }

        private void DrawLegCog(Image image, PointD point)
        {

            this.DrawPoint(image, point, this.legCogStyle.Size, this.legCogStyle.BorderWidth, this.legCogStyle.FillColor, this.legCogStyle.BorderColor);
        }

        private void DrawInsideLegCog(Image image, PointD point)
        {
            this.DrawPoint(image, point, this.insideLegCogStyle.Size, this.insideLegCogStyle.BorderWidth, this.insideLegCogStyle.FillColor, this.insideLegCogStyle.BorderColor);
        }

        /// <summary>
        /// Moves a point by half a unit on both axes, so (10,20) becomes (10.5,20.5); a null point
        /// is ignored.
        /// </summary>
        private void ShiftToPixelCenter(PointD point)
        {
            if (point == null) return;
            point.X = point.X + 0.5;
            point.Y = point.Y + 0.5;
        }

        /// <summary>
        /// Maps frame coordinates to the image: subtract the visible area's origin, divide by the
        /// full frame size, multiply by VizSize, then truncate to whole pixels. Example: frame
        /// width 640, visible X 0 and VizSize width 1280 turn x 100.5 into 201. Null maps to (0,0).
        /// </summary>
        private PointF ToScreen(PointD point)
        {
            if (point == null) return PointF.Empty;

            return new PointF((int)((point.X - this.visiblePars.VisiblePartOfDataFrame.X) / this.dataFrame.Width * this.visiblePars.VizSize.Width),
                              (int)((point.Y - this.visiblePars.VisiblePartOfDataFrame.Y) / this.dataFrame.Height * this.visiblePars.VizSize.Height));
        }

        /// <summary>
        /// Draws a ringed dot in two fills. First a disk of diameter size + 2*borderWidth in the
        /// border colour, then a disk of diameter size in the fill colour on top, both centred on
        /// the point.
        /// </summary>
        private void DrawPoint(Image image, PointD center, float size, float borderWidth, Color fillColor, Color borderColor)
        {
            if (center == null)
            {
                return;
            }

            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                PointF point = this.ToScreen(center);
                // Points that map left of or above the image are not drawn.
                if (point.X < 0 || point.Y < 0)
                {
                    return;
                }

                graphics.FillEllipse(new SolidBrush(borderColor), point.X - (size + borderWidth * 2) / 2, point.Y - (size + borderWidth * 2) / 2, size + borderWidth * 2, size + borderWidth * 2);
                graphics.FillEllipse(new SolidBrush(fillColor), point.X - size / 2, point.Y - size / 2, size, size);
            }
        }

        /// <summary>
        /// The dotted flag only changes the dash style; the pen is 2 pixels wide either way.
        /// </summary>
        private void DrawLine(Image image, PointD start, PointD end, Color color, bool dotted)
        {
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                Pen pen = null;
                if (!dotted)
                {
                    pen = new Pen(color, 2);
                }
                else
                {
                    pen = new Pen(color, 2);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                }
                graphics.DrawLines(pen, new PointF[]
                {
                    this.ToScreen(start),
                    this.ToScreen(end)
                });
            }
        }

        /// <summary>
        /// Works like DrawLine but with a 3-pixel pen and high-quality pixel offset, and with no
        /// smoothing mode set.
        /// </summary>
        private void DrawTraceLine(Image image, PointD start, PointD end, Color color, bool dotted)
        {
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.PageUnit = GraphicsUnit.Pixel;
                Pen pen = new Pen(color, 3);
                graphics.DrawLines(pen, new PointF[]
                {
                    this.ToScreen(start),
                    this.ToScreen(end)
                });
            }
        }

        /// <summary>
        /// Builds a six-point arrow polygon (start, neck1, wing1, end, wing2, neck2) in frame
        /// coordinates, maps each point to the screen, fills it and outlines it. The wings lie on
        /// the perpendicular 3/4 along the shaft, each length/√32 (about 0.18 of the length) from
        /// the axis. The necks lie on the perpendicular 6/7 along, each length/16 from it.
        /// </summary>
        private void DrawArrow(Image image, PointD start, PointD end, Color fillColor, Color borderColor)
        {
            Graphics graphics = Graphics.FromImage(image);
            try
            {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.GammaCorrected;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                double startX = start.X;
                double startY = start.Y;
                double endX = end.X;

                double endY = end.Y;
                double dx = endX - startX;
                double dy = endY - startY;
                double baseX = startX + 3.0 * dx / 4.0;
                double baseY = startY + 3.0 * dy / 4.0;
                // The perpendicular through the base point is dx*x + dy*y + lineOffset = 0.
                // Putting y from that line into the circle around the base point gives the
                // quadratic in x below, and its two roots are the two wing points.
                double lineOffset = -(dx * baseX + dy * baseY);
                double radiusSquared = (dx * dx + dy * dy) / 32.0;
                // These terms divide by the Y difference; a purely horizontal step has an upright
                // perpendicular instead, at the base point's x.
                double quadraticA = 1.0 + dx * dx / dy / dy;
                double quadraticB = -2.0 * baseX + 2.0 * dx * lineOffset / dy / dy + 2.0 * dx * baseY / dy;
                double quadraticC = baseX * baseX + baseY * baseY + lineOffset * lineOffset / dy / dy + 2.0 * lineOffset * baseY / dy - radiusSquared;
                // Example: start (0,0) and end (0,32) give base (0,24), radiusSquared 32, A 1, B 0
                // and C -32, so the wings are at (±5.66, 24).
                double rootTerm = Math.Sqrt(quadraticB * quadraticB - 4.0 * quadraticA * quadraticC);
                double wingX1 = (-quadraticB + rootTerm) / (2.0 * quadraticA);
                double wingX2 = (-quadraticB - rootTerm) / (2.0 * quadraticA);
                double wingY1 = (-lineOffset - dx * wingX1) / dy;
                double wingY2 = (-lineOffset - dx * wingX2) / dy;
                if (dy == 0) { wingX1 = wingX2 = baseX; wingY1 = baseY - Math.Sqrt(radiusSquared); wingY2 = baseY + Math.Sqrt(radiusSquared); }

                // The same construction gives the neck points, with the base 6/7 along and a
                // radius of length/16. In the example above that is base (0,27.43), radius 2 and
                // necks at (±2, 27.43).
                dx = end.X - start.X;
                dy = end.Y - start.Y;
                baseX = startX + 6.0 * dx / 7.0;
                baseY = startY + 6.0 * dy / 7.0;
                lineOffset = -(dx * baseX + dy * baseY);
                radiusSquared = (dx * dx + dy * dy) / 256.0;
                quadraticA = 1.0 + dx * dx / dy / dy;
                quadraticB = -2.0 * baseX + 2.0 * dx * lineOffset / dy / dy + 2.0 * dx * baseY / dy;
                quadraticC = baseX * baseX + baseY * baseY + lineOffset * lineOffset / dy / dy + 2.0 * lineOffset * baseY / dy - radiusSquared;
                rootTerm = Math.Sqrt(quadraticB * quadraticB - 4.0 * quadraticA * quadraticC);
                double neckX1 = (-quadraticB + rootTerm) / (2.0 * quadraticA);
                double neckX2 = (-quadraticB - rootTerm) / (2.0 * quadraticA);
                double neckY1 = (-lineOffset - dx * neckX1) / dy;
                double neckY2 = (-lineOffset - dx * neckX2) / dy;
                if (dy == 0) { neckX1 = neckX2 = baseX; neckY1 = baseY - Math.Sqrt(radiusSquared); neckY2 = baseY + Math.Sqrt(radiusSquared); }

                PointF[] polygon = new PointF[6];
                polygon[0] = this.ToScreen(start);
                polygon[1] = this.ToScreen(new PointD(neckX1, neckY1));
                polygon[2] = this.ToScreen(new PointD(wingX1, wingY1));
                polygon[3] = this.ToScreen(end);
                polygon[4] = this.ToScreen(new PointD(wingX2, wingY2));
                polygon[5] = this.ToScreen(new PointD(neckX2, neckY2));

                Brush brush = new SolidBrush(fillColor);
                Pen pen = new Pen(borderColor, 1f);
                graphics.FillPolygon(brush, polygon);
                graphics.DrawPolygon(pen, polygon);
            }
            finally
            {
                // Disposing in finally releases the Graphics even if a step above throws.
                if (graphics != null)
                {
                    graphics.Dispose();
                }
            }
        }

        /// <summary>
        /// A plain value holder; Size and BorderWidth are whole pixels that DrawPoint receives as
        /// floats.
        /// </summary>
        private struct PointStyle
        {
            public PointStyle(int size, int borderWidth, Color fillColor, Color borderColor)
            {
                this.Size = size;
                this.BorderWidth = borderWidth;
                this.FillColor = fillColor;
                this.BorderColor = borderColor;
            }
            public int Size;
            public int BorderWidth;
            public Color FillColor;
            public Color BorderColor;
        }
    }
}
