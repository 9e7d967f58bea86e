using System;
using System.Collections.Generic;
using System.Linq;
using Golf.Bl.Formula.Cache;
using Golf.Model.Sessions;
using BrisaVo.App.Masks;
using _Models_ = BrisaVo.App.Models;

namespace Golf.Bl.Formula
{
    /// <summary>
    /// Runs a session's frames through calculators, in order from frame 0, and keeps their values
    /// per frame. Init and Clear make the calculators anew, since they keep what earlier frames
    /// showed and their Reset does nothing. The player calculates while the recorder clears, so
    /// both take one lock.
    /// </summary>
    public abstract class FormulaPack : IFormulaPack
    {
        private readonly FormulaFrameCache _cache = new FormulaFrameCache();
        private readonly object _lock = new object();
        private List<IFormulaCalculator> _calculators = new List<IFormulaCalculator>();

        protected ISession _session;

        protected abstract IEnumerable<IFormulaCalculator> InitCalculators(IList<DrawnMask> masks);

        public void Init(ISession session)
        {
            lock (_lock)
            {
                _session = session;
                Clear();
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _cache.Clear();
                _calculators = _session == null
                    ? new List<IFormulaCalculator>()
                    : InitCalculators(_session.Masks?.Masks).ToList();
            }
        }

        /// <summary>
        /// Calculates the frames not yet calculated, up to frameNo or the session's last frame.
        /// </summary>
        public void Calc(int frameNo = 0)
        {
            lock (_lock)
            {
                if (_session == null) return;
                var last = Math.Min(frameNo, _session.FramesCount - 1);
                for (var i = _cache.GetMaxFrameNo() + 1; i <= last; i++)
                {
                    var target = new FormulaCalcTarget { Frame = _session.GetFrame(i), FormulaFrame = new FormulaFrame() };
                    foreach (var calculator in _calculators)
                        calculator.Calc(target);
                    _cache.Set(i, target.FormulaFrame);
                }
            }
        }

        public IFormulaFrame Get(int frameNo) => _cache.Get(frameNo);

        /// <summary>
        /// The values of the session's last frame, after all its frames are calculated.
        /// </summary>
        public IFormulaFrame GetSessionValues()
        {
            Calc(int.MaxValue);
            return _cache.GetByFrameNoOrLast(int.MaxValue);
        }

        public IFormulaFrame GetByFrameNoOrLast(int frameNo) => _cache.GetByFrameNoOrLast(frameNo);

        public IEnumerable<IFormulaFrame> Get(_Models_.Range range) => _cache.Get(range);

        public int GetMaxFrameNo() => _cache.GetMaxFrameNo();

        public int GetBothMax() => _session?.BothMax ?? 0;
    }
}
