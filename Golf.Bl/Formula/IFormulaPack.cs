/*
 * Per-session formula store. Init binds a session and Calc computes starting at a frame, 0 by
 * default. Results are then read by frame, by Range or for the whole session.
 */
using System.Collections.Generic;

using Golf.Model.Sessions;
using _Models_ = BrisaVo.App.Models;

namespace Golf.Bl.Formula
{
    public interface IFormulaPack
    {
        void Init(ISession session);

        void Clear();

        void Calc(int frameNo = 0);

        IFormulaFrame Get(int frameNo);

        IFormulaFrame GetSessionValues();

        IFormulaFrame GetByFrameNoOrLast(int frameNo);

        IEnumerable<IFormulaFrame> Get(_Models_.Range range);

        int GetMaxFrameNo();

        int GetBothMax();
    }
}
