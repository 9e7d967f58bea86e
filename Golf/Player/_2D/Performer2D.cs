/*
 * Plays frames in 2D: Assign reads the palette, mask, drawing preferences and student for the
 * session and creates an Image2D, and each Draw stores the frame and its number, renders it and
 * paints the result into a view hosted in the parent control. Until Assign has found a session
 * there is no renderer, so drawing produces nothing.
 */
using System;
using System.Drawing;
using Golf.Bl.Apps.Stores;
using Golf.Bl.Formula;
using Golf.Bl.Sessions;
using Golf.Core;
using Golf.Model;
using Golf.Model.Configs;
using Golf.Model.Sessions;
using Golf.Repo.Students;
using BrisaVo.App;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Models;

namespace Golf.Player._2D
{
    public class Performer2D : IPlayerPerformer, IDisposable
    {
        public DrawPreferences2D Settings;
        public bool DrawInfo { get; set; }

        public string Name => "2D";

        public bool IsActive => _parentControl.IsVisible;

        public bool IsDisabled { get; set; }

        public void Dispose()
        {

        }
        private readonly IContentHolder _parentControl;
        private IDataFrame _lastFrame;
        private int _lastFrameNumber;

        private Image2D _image2D;

        private ColorPalette _palette;
        private FrameMask _activeMask;
        private DrawnMaskCollection _masks;

        private Painter2DView _view;
        private Student _student;
        private readonly IStudentRepository _studentRepository;
        private ISession _currentSession;
        private readonly IAppCurrent _appCurrent;

        public Performer2D(IContentHolder parentControl)
        {
            _parentControl = parentControl;
            AppendImageViewer(parentControl);
            _studentRepository = Di.Get<IStudentRepository>();
            _appCurrent = Di.Get<IAppCurrent>();
        }

        private void AppendImageViewer(IContentHolder parentControl)
        {
            _view = new Painter2DView();
            parentControl.Hold(_view);
        }

        public void Assign(ISessionPlayer player, IFormulaPack formulaPack, bool isLive)
        {
            var session = player.GetSession(-1);
            // Without a session nothing is set up and any earlier state is kept.
            if (session == null)
                return;
            var device = session.Device;
            var drawPrefs2d = device.SettingsPack.DrawPrefs2D;

            _palette = device.GetActivePalette();
            Settings = drawPrefs2d;

            _activeMask = device.Settings.Cal?.ActiveMask;
            _masks = session.Masks;
            _currentSession = session;
            // A new renderer per assignment, so its glyph table is rebuilt on the first draw.
            _image2D = new Image2D(drawPrefs2d, formulaPack);
            _student = _studentRepository.Get(s => s.Id == GolfConfig.App.CurrentStudentId);
        }

        public void ChangeStatus(PlayerStatus status)
        {
        }

        public void Draw(int frameNumber, IDataFrame frame)
        {
            _lastFrame = frame;
            _lastFrameNumber = frameNumber;
            DrawFrame();
        }

        public void Hide()
        {
        }

        public void Show()
        {
        }

        private void DrawFrame()
        {
            // Disabled or frameless calls draw nothing, though Draw has already stored the frame.
            if (_lastFrame == null || IsDisabled)
                return;
            var bounds = CalcDisplayedRectangle(_lastFrame);
            // DrawInfo turns on centre-of-gravity drawing. The arguments, the student's weight
            // among them, are evaluated only when a renderer exists, so a student is needed only
            // after Assign.
            var data = _image2D?.PrepareBitmap(_lastFrame, _palette, _activeMask, _masks, bounds, 
                _lastFrameNumber, DrawInfo, _student.Weight / 2.205, _currentSession, _appCurrent.Type);
            if (data != null)
            using (data.Bitmap) _view.Paint((Bitmap) data.Bitmap);
        }

        private Rectangle CalcDisplayedRectangle(IDataFrame dataFrame)
        {
            // Twenty pixels per cell on each axis; CalculateVisiblePars turns this back into
            // cells, so when unrotated and the image uses 20 px per cell or less, every cell is in
            // range.
            return new Rectangle(0, 0, dataFrame.Width * 20, dataFrame.Height * 20);
        }
    }
}
