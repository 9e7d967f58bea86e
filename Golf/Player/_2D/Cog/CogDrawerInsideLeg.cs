/*
 * Draws the centre-of-gravity overlays on the 2D image with the drawer of the app's type: the golf
 * one for Golf, the batters' one (which the pitcher's board shares) for the others; both draw the
 * movement vectors too.
 */
using System.Drawing;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Model.Sessions;
using BrisaVo.App;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Models;

namespace Golf.Player._2D.Cog
{
    public class CogDrawerInsideLeg
    {
        private readonly CogDrawerGolf _golfDrawer;
        private readonly CogDrawerBatters _battersDrawer;
        private readonly AppCurrentType _appType;

        public CogDrawerInsideLeg(DrawPreferences2D settings, IFormulaPack formulaPack)
        {
            _golfDrawer = new CogDrawerGolf(settings, formulaPack);
            _battersDrawer = new CogDrawerBatters(settings, formulaPack);
            _appType = Di.Get<IAppCurrent>().Type;
        }

        public void DrawPitcher(IDataFrame frame, Size size, Bitmap bitmap, int position, ImageVisiblePars vis, bool flipH, bool flipV, ISession session)
        {
            Draw(frame, bitmap, position, vis, flipH, flipV, session);
        }

        public void DrawBatters(IDataFrame frame, Size size, Bitmap bitmap, int position, ImageVisiblePars vis, bool flipH, bool flipV, ISession session)
        {
            Draw(frame, bitmap, position, vis, flipH, flipV, session);
        }

        private void Draw(IDataFrame frame, Bitmap bitmap, int position, ImageVisiblePars vis, bool flipH, bool flipV, ISession session)
        {
            if (_appType == AppCurrentType.Golf)
                _golfDrawer.Draw(session, frame, bitmap, position, vis, flipH, flipV, true);
            else
                _battersDrawer.Draw(session, frame, bitmap, position, vis, flipH, flipV, true);
        }
    }
}
