using System;

namespace BrisaVo.App.Models
{
    /// <summary>
    /// Frame numbers From to To, both included. Empty is the default value (0..0), which callers
    /// return for "no frames"; a range with To below From is empty too.
    /// </summary>
    public struct Range : IEquatable<Range>
    {
        public static readonly Range Empty = default(Range);

        public int From { get; set; }
        public int To { get; set; }
        public int Count => To - From + 1;
        public bool IsEmpty => Count <= 0 || Equals(Empty);

        public Range(int from, int to)
        {
            From = from;
            To = to;
        }

        public bool Equals(Range other) => From == other.From && To == other.To;

        public override string ToString() => $"{From}..{To}";
    }
}
