/*
 * Keeps formula frames in a list indexed by frame number, growing it on demand. Get never returns
 * null for a non-negative frame: misses give one shared default FormulaFrame, and Set replaces
 * null values and gap fillers with new FormulaFrame objects.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Models;

namespace Golf.Bl.Formula.Cache
{
    public class FormulaFrameCache
    {
        private readonly List<IFormulaFrame> _cache;
        /// <summary>
        /// The same instance answers every miss, so changes made to it show up on later misses.
        /// </summary>
        private readonly IFormulaFrame _default = new FormulaFrame();

        public FormulaFrameCache()
        {
            _cache = new List<IFormulaFrame>();
        }

        public IFormulaFrame Get(int frameNo)
        {
            // A negative frameNo passes this check and makes the list indexer throw.
            if (frameNo >= _cache.Count)
                return _default;
            if (_cache[frameNo] == null)
                return _default;

            return _cache[frameNo];
        }

        public IFormulaFrame GetByFrameNoOrLast(int frameNo)
        {
            // Past the end gives the last stored frame, or the default when empty.
            if (frameNo >= _cache.Count)
                return _cache.LastOrDefault() ?? _default;

            return _cache[frameNo];
        }

        public IEnumerable<IFormulaFrame> Get(Range range)
        {
            // Clamped to stored frames: with 5 frames, range 3..10 yields 3 and 4; an empty cache
            // yields nothing.
            var from = System.Math.Max(0, range.From);
            var to = System.Math.Min(range.To, _cache.Count - 1);

            for (var i = from; i <= to; ++i)
            {
                yield return _cache[i];
            }
        }

        public void Set(int frameNo, IFormulaFrame value)
        {
            if (value == null)
                value = new FormulaFrame();

            if (_cache.Count > frameNo)
            {
                _cache[frameNo] = value;
                return;
            }

            // With 2 frames, Set(5, v) adds new frames at 2, 3 and 4, then v at 5.
            while (_cache.Count < frameNo)
            {
                _cache.Add(new FormulaFrame());
            }

            _cache.Add(value);
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public int GetMaxFrameNo()
        {
            // -1 when empty.
            return _cache.Count - 1;
        }
    }
}
