/*
 * Generic counterpart of the frame cache: values indexed by frame number, with default(TValue)
 * returned for missing frames and used to pad gaps, so null can be stored and returned for
 * reference types.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Models;

namespace Golf.Bl.Formula.Cache
{
    public class FormulaSingleMaskCache<TValue>
    {
        private readonly List<TValue> _cache;

        public FormulaSingleMaskCache()
        {
            _cache = new List<TValue>();
        }

        public TValue Get(int frameNo)
        {
            // A negative frameNo passes this check and makes the list indexer throw.
            if (frameNo >= _cache.Count)
                return default(TValue);

            return _cache[frameNo];
        }

        public TValue GetByFrameNoOrLast(int frameNo)
        {
            // An empty cache returns default(TValue).
            if (frameNo >= _cache.Count)
                return _cache.LastOrDefault();

            return _cache[frameNo];
        }

        public IEnumerable<TValue> Get(Range range)
        {
            var from = System.Math.Max(0, range.From);
            // With 5 values, range 3..10 yields 3 and 4; an empty cache yields nothing.
            var to = System.Math.Min(range.To, _cache.Count - 1);

            for (var i = from; i <= to; ++i)
            {
                yield return _cache[i];
            }
        }

        public void Set(int frameNo, TValue value)
        {
            if (_cache.Count > frameNo)
            {
                _cache[frameNo] = value;
                return;
            }

            while (_cache.Count < frameNo)
            {
                // With 2 values, Set(5, v) adds defaults at 2, 3 and 4, then v at 5.
                _cache.Add(default(TValue));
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
