/*
 * Places the baseball sensor-grip score panel in a player content holder and feeds it the values
 * of each frame. The constructor creates the panel's view model through the navigator and puts its
 * view into the holder. Assign keeps the formula pack, and takes the session's masks for the
 * panel's colours and the calibrated lead and power maxima. Draw reads the frame's values from the
 * pack and shows either the calibration time, while the app is in TakingMenu mode, or the balance
 * and pressure figures. In both cases it sets the holder's title on the UI thread, and it does
 * nothing until a pack has been assigned.
 */
using System.Windows.Controls;
using Microsoft.Win32;
using Golf.Acts;
using BrisaVo.App;
using BrisaVo.App.Acts;
using BrisaVo.App.Acts.Store;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Models;
using Golf.Core;
using Golf.Apps;
using Golf.ChildViews;
using Golf.Bl.Apps.States;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Bl.Tools;

namespace Golf.Player.SensorGripBaseballView
{
    public class SensorGripBaseballPlayerPerformer : IPlayerPerformer
    {
        #region Constructors

        public SensorGripBaseballPlayerPerformer(IContentHolder parentControl)
        {
            _parentControl = parentControl;
            _navigator = Di.Get<IViewNavigator>();
            // _navigator must already be set here, because AppendUi creates the panel through it.
            AppendUi(parentControl);
            _uiThread = Di.Get<IUiThread>();

            var store = Di.Get<IAppStore>();

            store.SubscribeCommand("BOARD_FLIP_CHANGED", FlipDevice);
        }

        #endregion


        #region Events

        #endregion


        #region Properties

        public string Name { get { return "Score"; } }

        /// <summary>
        /// Follows the holder's visibility, so Draw skips frames while the panel is hidden.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _parentControl.IsVisible;
            }
        }

        public bool IsDisabled { get; set; }

        #endregion

        #region Private Methods

        private void AppendUi(IContentHolder parentControl)
        {
            _control = _navigator.CreateControl<SensorGripBaseballViewModel>(null);

            parentControl.Hold((ContentControl)_control.View);
        }

        #endregion

        #region Public Methods

        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            var session = player.GetSession(-1);

            _pack = formulaPack;

            if (session == null) {
                return;
            }

            var masks = session.Masks;
            // With one mask, both sides use masks[0]. With two masks, the left side takes masks[1]
            // and the right side falls back to masks[0]. With three or more, the sides take
            // masks[1] and masks[2].
            _leftMask = masks.Count > 1 ? masks[1] : masks[0];
            _rightMask = masks.Count > 2 ? masks[2] : masks[0];

            _leadMax = session.LeadMax;
            _powerMax = session.PowerMax;

            _control.Setup(_leftMask, _rightMask);
        }

        public void ChangeStatus(PlayerStatus status)
        {
        }

        /// <summary>
        /// Viewer Plugin의 상태를 갱신한다. 전역에서 비트맵싱크로을 호출하므로 짧은 시간내에 실행 완료해야 한다.
        /// </summary>
        public void Draw(int frameNumber, IDataFrame frame)
        {
            Draw(frameNumber);
        }

        private void Draw(int frameNumber)
        {
            if (IsDisabled || !IsActive || _pack == null) {
                return;
            }

            var state = Di.Get<IAppStore>().GetState();
            var sessionTime = _pack.Get(frameNumber).SessionTime;

            // In TakingMenu mode only the session time is shown and the title reads PROGRESS; none
            // of the score values are read.
            if (state.Mode == AppMode.TakingMenu)
            {
                _control.ShowCalibration(sessionTime);

                // The title is a UI element, so it is set through _uiThread. The cast requires the
                // holder to be a ChildView.
                _uiThread.Execute(() => {
                    ((ChildView)_parentControl).TitleControl.Content = "PROGRESS";
                });

                return;
            }

            // The balance comes from GetByFrameNoOrLast, while the angles, distance and pressures
            // come from Get.
            _leftPercent = _pack.GetByFrameNoOrLast(frameNumber).DispersionIndexLeft;
            _lAngle = _pack.Get(frameNumber).LeftAngle;
            _rAngle = _pack.Get(frameNumber).RightAngle;
            _distance = _pack.Get(frameNumber).Distance;
            var lead = _pack.Get(frameNumber).PressureLeft;
            var power = _pack.Get(frameNumber).PressureRight;
            // The pressures are scaled against the calibrated maxima; for example, lead 1500 with
            // _leadMax 3000 gives 10000 * 1500 / 3000 = 5000.
            _leadPercent = 10000 * lead / _leadMax;
            _powerPercent = 10000 * power / _powerMax;

            // Leaves the calibration view first, so the values written next are visible.
            _control.ShowScore();
            _control.ShowPercent(_leftPercent, _leadPercent, _powerPercent, _distance);

            _uiThread.Execute(() => {
                ((ChildView)_parentControl).TitleControl.Content = "BALANCE";
            });
        }

        private void FlipDevice(IAct act)
        {
            var flip_act = (BoardFlipChangedAct)act;
        }

        public void Dispose()
        {
        }

        public void Hide()
        {
        }

        public void Show()
        {
        }

        #endregion

        #region Members

        private readonly IContentHolder _parentControl;
        private SensorGripBaseballViewModel _control;
        private readonly IViewNavigator _navigator;
        private DrawnMask _leftMask;
        private DrawnMask _rightMask;
        double _leftPercent;
        private readonly IUiThread _uiThread;
        private IFormulaPack _pack;
        private double _lAngle;
        private double _rAngle;
        private double _distance;
        private int _leadMax;
        private int _powerMax;
        private double _leadPercent;
        private double _powerPercent;

        #endregion
    }
}
