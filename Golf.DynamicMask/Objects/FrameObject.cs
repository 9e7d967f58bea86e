/*
 * Collects one pressure blob from a frame scan that runs column by column. AddToLine grows a
 * vertical run of consecutive rows in one column, and on the first break CloseRange stores a copy
 * of that run in activeEdges. TryMerge adds another object's run when it touches one of those
 * edges, and RightEdgeUpdate turns edges from earlier columns into points. AddPoint keeps the
 * points dictionary, the bounding box and the summed pressure in step. That box then drives the
 * size, center and pressure-weighted gravity queries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.App.Models;
using BrisaVo.Graph;
using BrisaVo.SDK.Models;
using Point = System.Drawing.Point;

namespace Golf.DynamicMask.Objects
{
    public class FrameObject
    {
        /// <summary>
        /// Min bounds start at int.MaxValue so the first added point sets them; max bounds start at
        /// 0.
        /// </summary>
        public int minY = int.MaxValue;
        public int maxY;
        public int minX = int.MaxValue;
        public int maxX;
        public int fullPressure;
        public List<ColumnRange> activeEdges = new List<ColumnRange>();
        public ColumnRange currentEdge;
        /// <summary>
        /// Edges already turned into points, so RightEdgeUpdate adds each edge's cells only once.
        /// </summary>
        private readonly List<ColumnRange> _calculatedEdges = new List<ColumnRange>();

        public bool Initialized { get; private set; }
        public IDataFrame Frame { get; set; }
        public Dictionary<Point, PressurePoint> points = new Dictionary<Point, PressurePoint>();

        public void Merge(FrameObject another)
        {
            // AddPoint skips coordinates already present, so overlapping objects do not count a
            // cell's pressure twice.
            foreach (var curPoint in another.points.Values)
            {
                AddPoint(curPoint);
            }
        }

        public bool TryMerge(FrameObject line)
        {
            // Does the line's edge meet one of our edges?
            var anyActiveEdge = activeEdges.Any(c => c.Touches(line.currentEdge));
            if (anyActiveEdge == false) return false;

            var clone = new ColumnRange(line.currentEdge);
            // add new edge
            activeEdges.Add(clone);
            return true;
        }

        /// <summary>
        /// Returns true while x,y continues the current run, meaning the same column and the row
        /// just below its end. The first call only starts the run. Any other point closes the run
        /// and returns false, and that point itself is not stored.
        /// </summary>
        public bool AddToLine(int x, int y, ushort pressure)
        {
            if (Initialized == false)
            {
                Initialized = true;
                // init line by first element
                currentEdge = new ColumnRange(x, y, y, null);
                currentEdge.SetPressure(y, pressure);
                return true;
            }

            if (currentEdge.col != x || currentEdge.end + 1 != y)
            {
                // close the current line and start a new line
                CloseRange();

                return false;
            }

            currentEdge.end = y;
            currentEdge.SetPressure(y, pressure);

            return true;
        }

        public void CloseRange()
        {
            activeEdges.Add(currentEdge.Clone());
        }

        /// <summary>
        /// Edges in columnNumber stay active. Every other edge has its rows start..end added as
        /// points, with pressures indexed by row. If no edge lies in columnNumber, activeEdges is
        /// left as it was rather than emptied.
        /// </summary>
        public void RightEdgeUpdate(int columnNumber)
        {
            if (activeEdges.Count == 0)
            {
                return;
            }
            var updated = new List<ColumnRange>();
            foreach (var edge in activeEdges)
            {
                if (edge.col == columnNumber)
                {
                    updated.Add(edge);
                    continue;
                }
                if (!_calculatedEdges.Contains(edge))
                {
                    for (int i = edge.start; i <= edge.end; i++)
                    {
                        try
                        {
                            AddPoint(new PressurePoint(edge.col, i, edge.pressures[i]));
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            throw;
                        }
                    }
                    _calculatedEdges.Add(edge);
                }
            }
            if (updated.Count == 0) return;
            activeEdges = updated;
        }

        public override string ToString()
        {
            return $"FrameObject col {currentEdge.col} st: {currentEdge.start}, en: {currentEdge.end}, edges: {activeEdges}";
        }

        private void AddPoint(PressurePoint point)
        {
            if (points.ContainsKey(point.Point)) return;
            if (point.Y > maxY) maxY = point.Y;
            if (point.Y < minY) minY = point.Y;
            if (point.X > maxX) maxX = point.X;
            if (point.X < minX) minX = point.X;
            points[point.Point] = point;
            fullPressure += point.Pressure;
        }

        /// <summary>
        /// Area of the bounding box taken from extreme coordinates, so an object one column wide
        /// has size 0.
        /// </summary>
        public int GetSize()
        {
            return (maxY - minY) * (maxX - minX);
        }

        public Point<double> GetCenter()
        {
            return new Point<double>((maxX + minX) / 2d, (maxY + minY) / 2d);
        }

        public PointD CalculateObjectGravity()
        {
            return PressurePointBySegment(GetRect());
        }
        public Rectangle GetRect()
        {
            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Splits across the longer side of the bounding box; a square box is split into left and
        /// right halves.
        /// </summary>
        public List<PointD> CalculateObjectsGravity()
        {
            // meaning - flat
            if ((maxY - minY) <= (maxX - minX))
            {
                return CalculateObjectsGravityHorizontal();
            }

            return CalculateObjectsGravityVertical();
        }

        public List<PointD> CalculateObjectsGravityHorizontal()
        {
            var centers = new List<PointD>();
            // With minX 2 and maxX 9, middle is 5. The first rectangle covers columns 6..9 and the
            // second covers 2..5, both inclusive, because the scan runs up to Right and Bottom.
            var middle = minX + (maxX - minX) / 2;
            centers.Add(PressurePointBySegment(new Rectangle(middle + 1, minY, maxX - middle - 1, maxY - minY)));
            centers.Add(PressurePointBySegment(new Rectangle(minX, minY, middle - minX, maxY - minY)));
            return centers;
        }

        public List<PointD> CalculateObjectsGravityVertical()
        {
            var centers = new List<PointD>();
            var middle = minY + (maxY - minY) / 2;
            centers.Add(PressurePointBySegment(new Rectangle(minX, middle + 1, maxX - minX, maxY - middle - 1)));
            centers.Add(PressurePointBySegment(new Rectangle(minX, minY, maxX - minX, middle - minY)));
            return centers;
        }

        /// <summary>
        /// Pressure-weighted mean of the stored points inside the rectangle, with its borders
        /// included. If no point falls inside, sum is 0 and both coordinates come out NaN.
        /// </summary>
        private PointD PressurePointBySegment(Rectangle rectangle)
        {
            var sum = 0;
            var oySum = 0;
            var oxSum = 0;
            for (int y = rectangle.Top; y <= rectangle.Bottom; y++)
            {
                for (int x = rectangle.Left; x <= rectangle.Right; x++)
                {
                    var key = new Point(x, y);
                    if (points.TryGetValue(key, out var value))
                    {
                        oySum += value.Y * value.Pressure;
                        oxSum += value.X * value.Pressure;
                        sum += value.Pressure;
                    }
                }
            }

            return new PointD(oxSum / (double)sum, oySum / (double)sum);
        }

        /// <summary>
        /// Compares only the last edge of each list, and an empty list on either side throws.
        /// </summary>
        public bool SameEdges(List<ColumnRange> currentEdges)
        {
            return activeEdges[activeEdges.Count - 1].Equals(currentEdges[currentEdges.Count - 1]);
        }
    }
}
