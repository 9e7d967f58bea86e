/*
 * Holds one column's run of rows with a pressure reading per row, and tests whether another run is
 * close enough to join the same contact area. Copying and equality use only the column and the row
 * bounds.
 */
using System;
using System.Collections.Generic;
using BrisaVo.Graph.Extensions;

namespace Golf.DynamicMask.Objects {
    public class ColumnRange :ICloneable, IEquatable<ColumnRange> {
        public const int Threshold = 7;
        public int col;

        /// <summary>
        /// Keyed by row. The constructor and Clone keep the passed dictionary instead of copying
        /// it, so copies share their readings.
        /// </summary>
        public Dictionary<int, ushort> pressures = new Dictionary<int, ushort>();

        public int start;
        public int end;

        public ColumnRange(ColumnRange r)
            : this(r.col, r.start, r.end, r.pressures) {
        }

        public ColumnRange (
            int col,
            int start,
            int end,
            Dictionary<int, ushort> pressures = null) {
            this.col = col;
            this.start = start;
            this.end = end;
            if (pressures != null) {
                this.pressures = pressures;
            }
        }

        public bool Touches(ColumnRange edge) {
            int edgeCol = edge.col;
            int edgeStart = edge.start;
            int edgeEnd = edge.end;
            if (col == edgeCol) {
                // same columns
                return start - Threshold <= edgeEnd && !(end + Threshold < edgeStart);
            } else if (col + 1 <= edgeCol && edgeCol <= col + Threshold) {
                return (edgeStart.IsWithinRange(start - Threshold, end + Threshold) ||
                        edgeEnd.IsWithinRange(start - Threshold, end + Threshold) ||
                        start.IsWithinRange(edgeStart - Threshold, edgeEnd + Threshold) ||
                        end.IsWithinRange(edgeStart - Threshold, edgeEnd + Threshold));
            }
            return false;
        }

        public override bool Equals(object obj) => Equals(obj as ColumnRange);

        public override int GetHashCode() {
            return ((start * 397) ^ end) * 397 ^ col;
        }

        /// <summary>
        /// Pressures are ignored, so runs with equal bounds are equal even when their readings
        /// differ.
        /// </summary>
        public bool Equals(ColumnRange other) {
            return other != null && (other.col == col) && (other.start == start) && (other.end == end);
        }

        public override string ToString() {
            return $"Range col {col} st: {start}, en: {end}";
        }

        public ColumnRange Clone() => new ColumnRange(col, start, end, pressures);

        object ICloneable.Clone() => Clone();

        /// <summary>
        /// Overwrites any earlier reading for the row.
        /// </summary>
        public void SetPressure(int row, ushort pressure) {
            pressures[row] = pressure;
        }
    }
}
