using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Settings
{
    /// <summary>
    /// Settings of 2D drawers.
    /// </summary>
    /// <seealso cref="DrawPreferences" />
    [SerializationGuid("2BC20633-8DB4-48c0-9B56-4F2F7E0DF4D6")]
    [SerializationVersion(1)]
    public class DrawPreferences2D : DrawPreferences
    {
        /// <summary>
        /// Gets or sets the rotate degree.
        /// <para> It should be one of 0, 90, 180, 270</para>
        /// </summary>
        /// <value>
        /// The rotate degree.
        /// </value>
        public int RotateDegree {
            // The setter keeps the value within 0 to 270 in steps of 90.
            get { return _rotateDegree; }
            set { 
                // Values that are not a multiple of 90 are ignored and the previous rotation
                // stays; for example 45 leaves it unchanged.
                if (value%90 == 0)
                {
                    // C# remainder keeps the sign, so -90 % 360 is -90; adding 360 turns it into
                    // 270, and 450 becomes 90.
                    _rotateDegree = value % 360;
                    if (_rotateDegree < 0) _rotateDegree += 360;
                }
            } }

        /// <summary>
        /// Gets or sets a value indicating whether draw is flipped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if flipped; otherwise, <c>false</c>.
        /// </value>
        public bool Flip { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether draw the grid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if draw grid; otherwise, <c>false</c>.
        /// </value>
        public bool DrawGrid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether draw the center of gravity.
        /// </summary>
        /// <value>
        ///   <c>true</c> if draw center of gravity; otherwise, <c>false</c>.
        /// </value>
        public bool DrawCenterOfGravity { get; set; }

        /// <summary>
        /// Gets or sets the size of the brush in fingers diameter.
        /// </summary>
        /// <value>
        /// The size of the brush.
        /// </value>
        public int BrushSize { get {  return _brushSize; }
            // Non-positive sizes are ignored, so the brush size stays at least the last positive
            // value set.
            set { if (value>0) { _brushSize = value; } } }


        /// <summary>
        /// Gets or sets the last N of center of gravity points.
        /// </summary>
        /// <value>
        /// The gravity history length.
        /// </value>
        public int GravityHistoryLength
        {
            get { return _gravityHistoryLength; }
            // Non-positive lengths are ignored; the reset value of 10000 stays until a positive
            // value is given.
            set { if (value>0){ _gravityHistoryLength = value; } } }

        /// <summary>
        /// Gets or sets a value indicating whether to draw quadrants.
        /// </summary>
        /// <value>
        ///   <c>true</c> if draw quadrants; otherwise, <c>false</c>.
        /// </value>
        public bool DrawQuadrants { get; set; }

        /// <summary>
        /// Gets or sets the quadrants split point.
        /// </summary>
        /// <value>
        /// The split point.
        /// </value>
        public QuadrantsSplitPoint SplitPoint { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use interpolation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use interpolation]; otherwise, <c>false</c>.
        /// </value>
        public bool UseInterpolation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [draw text].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [draw text]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool DrawText { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences2D"/> class.
        /// </summary>
        public DrawPreferences2D()
        {
            // Calls the 2D reset, which also runs the base reset, so every field starts from the
            // 2D defaults.
            reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences2D"/> class.
        /// </summary>
        /// <param name="dp2D">The settings to copy.</param>
        protected DrawPreferences2D(DrawPreferences2D dp2D)
            : base(dp2D)
        {
            // Assigned through the setter, which accepts the value because the source already
            // holds a normalized multiple of 90.
            RotateDegree = dp2D.RotateDegree;
            Flip = dp2D.Flip;
            DrawGrid = dp2D.DrawGrid;
            DrawCenterOfGravity = dp2D.DrawCenterOfGravity;
            DrawText = dp2D.DrawText;
            BrushSize = dp2D.BrushSize;
            GravityHistoryLength = dp2D.GravityHistoryLength;
            UseInterpolation = dp2D.UseInterpolation;
            DrawQuadrants = dp2D.DrawQuadrants;
            SplitPoint = dp2D.SplitPoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences2D"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        protected DrawPreferences2D(MxSerializationInfo info)
            : base(info)
        {
            // rotateDegree, drawText and gravityHistoryLength have no default and must be present;
            // the other keys fall back to the reset defaults when missing.
            RotateDegree = info.GetInt32("rotateDegree");
            Flip = info.Get<bool>("flip", false);
            DrawGrid = info.Get<bool>("drawGrid", false);
            DrawCenterOfGravity = info.Get<bool>("drawCenterOfGravity", false);
            DrawText = info.GetBoolean("drawText");
            BrushSize = info.Get<int>("brushSize", 7);
            GravityHistoryLength = info.GetInt32("gravityHistoryLength");
            UseInterpolation = info.Get<bool>("useInterpolation", true);
            DrawQuadrants = info.Get<bool>("drawQuadrants", false);
            // The split point is stored as an int and cast back unchecked, so an unknown number
            // gives an enum value with no name.
            SplitPoint = (QuadrantsSplitPoint)info.Get<int>("splitPoint", (int)QuadrantsSplitPoint.CenterOfDevice);
        }

        /// <summary>
        /// Clones the settings.
        /// </summary>
        /// <returns></returns>
        public override AbstractSettings CloneSettings()
        {
            // Copy constructor clones every base and 2D field into a new independent instance.
            return new DrawPreferences2D(this);
        }

        // Virtual members ====================================================

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void reset()
        {
            // The base reset runs first so that the 2D values below override the shared defaults.
            base.reset();
            RotateDegree = 0;
            Flip = false;
            BlurCoefficient = .5;
            DrawGrid = false;
            DrawText = false;
            DrawCenterOfGravity = false;
            BrushSize = 7;
            GravityHistoryLength = 10000;
            UseInterpolation = true;
            DrawQuadrants = false;
            SplitPoint = QuadrantsSplitPoint.CenterOfDevice;
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="info">The information used for serialization.</param>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("rotateDegree", RotateDegree);
            info.AddValue("flip", Flip);
            info.AddValue("drawGrid", DrawGrid);
            info.AddValue("drawCenterOfGravity", DrawCenterOfGravity);
            info.AddValue("drawText", DrawText);
            info.AddValue("brushSize", BrushSize);
            info.AddValue("gravityHistoryLength", GravityHistoryLength);
            info.AddValue("useInterpolation", UseInterpolation);
            info.AddValue("drawQuadrants", DrawQuadrants);
            // The enum is written as an int so it matches the int read in the serialization
            // constructor.
            info.AddValue("splitPoint", (int)SplitPoint);
        }

        private int _rotateDegree;
        private int _brushSize;
        private int _gravityHistoryLength;
    }
}
