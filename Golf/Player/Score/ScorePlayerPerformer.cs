/*
 * Shows the score panel for the current frame: the left/right split of the dispersion index, both
 * angles and the distance, coloured by the session's masks. Assign stores the formula pack, picks
 * the masks and reads the saved board flip. Draw then reads each frame's values and pushes them to
 * ScoreViewModel. The last drawn values stay in fields, so a BOARD_FLIP_CHANGED command can
 * recolour and redraw on the UI thread without waiting for a frame.
 */
using Golf.Acts;
using Golf.Apps;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;
using Golf.Core;
using Golf.Repo;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.SDK.Models;
using System.Windows.Controls;


namespace Golf.Player.Score
{
    public class ScorePlayerPerformer: IPlayerPerformer
    {
        private readonly IContentHolder _parentControl;
        private ScoreViewModel _control;

        private readonly IViewNavigator _navigator;
        
        public string Name
        {
            get { return "Score"; }
        }

        public bool IsActive
        {
            get { return _parentControl.IsVisible; }
        }

        public bool IsDisabled { get; set; }

        /// <summary>
        /// Mask colours for the two segments; they stay null until Assign runs with a session, and
        /// FlipDevice checks for that.
        /// </summary>
        private BrisaVo.App.Masks.DrawnMask _leftMask;
        private BrisaVo.App.Masks.DrawnMask _rightMask;
        private bool _boardFlip;
        private double _leftPercent;

        private readonly IUiThread _uiThread;
        public ScorePlayerPerformer(IContentHolder parentControl)
        {
            _parentControl = parentControl;
            
            _navigator = Di.Get<IViewNavigator>();
            AppendUi(parentControl);

            _uiThread = Di.Get<IUiThread>();

            var store = Di.Get<IAppStore>();
            store.SubscribeCommand("BOARD_FLIP_CHANGED", FlipDevice);
        }

        private void AppendUi(IContentHolder parentControl)
        {
            _control = _navigator.CreateControl<ScoreViewModel>();
            parentControl.Hold((ContentControl)_control.View);
        }
       
        private IFormulaPack _pack;

        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            // The pack is stored even with no session, so Draw still shows numbers; only the
            // colours stay unset.
            var session = player.GetSession(-1);
            _pack = formulaPack;

            if (session == null) return;
            var maskCollection = session.Masks;
            // Masks is indexed from 0, so it must hold at least one. With three or more masks the
            // sides use [1] and [2]; with two, left is [1] and right falls back to [0]; with one,
            // both use [0].
            _leftMask = maskCollection.Count > 1 ? maskCollection[1] : maskCollection[0];
            _rightMask = maskCollection.Count > 2 ? maskCollection[2] : maskCollection[0];

            _boardFlip = AppSetting.Create().BoardFlipHorizontal;

            _control.Setup(_leftMask, _rightMask, _boardFlip);
        }

        public void ChangeStatus(PlayerStatus status)
        {
           
        }

        public void Dispose()
        {
             
        }

        public void Draw(int frameNumber, IDataFrame frame)  => Draw(frameNumber);
        private void Draw(int frameNumber)
        {
             
            // Skips when switched off, when its holder is hidden, or before any pack has been
            // assigned.
            if (IsDisabled || !IsActive || _pack == null)
                return;
            // The percentage comes through GetByFrameNoOrLast; the angles and distance come
            // through Get.
            _leftPercent = _pack.GetByFrameNoOrLast(frameNumber).DispersionIndexLeft;
            _lAngle = _pack.Get(frameNumber).LeftAngle;
            _rAngle = _pack.Get(frameNumber).RightAngle;
            _distance = _pack.Get(frameNumber).Distance;
            _control.ShowPercent(_leftPercent, _boardFlip, _rAngle, _lAngle, _distance);
        }

        private double _lAngle;
        private double _rAngle;
        private double _distance;

        private void FlipDevice(IAct act)
        {
            var flipAct = (BoardFlipChangedAct)act;
            // The flip is stored at once, so a Draw that runs before the queued UI work already
            // uses it.
            _boardFlip = flipAct.Flip;
            _uiThread.Execute(() =>
            {
                // Before a session brings its masks there is nothing to colour or show; Assign sets the flip.
                if (_leftMask == null) return;
                _control.Setup(_leftMask, _rightMask, flipAct.Flip);
                _control.ShowPercent(_leftPercent, _boardFlip, _rAngle, _lAngle, _distance);
            });
        }

        public void Hide()
        { }
        public void Show()
        { }

    }
}
