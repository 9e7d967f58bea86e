using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Settings
{
    /// <summary>
    /// An abstract common class for settings of drawers.
    /// </summary>
    /// <seealso cref="BrisaVo.SDK.Models.AbstractSettings" />
    [SerializationGuid("DB7AE83B-78EE-4d5c-9540-BBA3778C792B")]
    [SerializationVersion(1)]
    public abstract class DrawPreferences : AbstractSettings
    {
        /// <summary>
        /// Aspect keys were added with defaults on read, unlike the older zoom and blur keys.
        /// </summary>
        private const string ASPECT_X_ATTR = "aspect_x";
        private const string ASPECT_Y_ATTR = "aspect_y";

        /// <summary>
        /// Gets or sets the zoom coef.
        /// </summary>
        /// <value>
        /// The zoom coef.
        /// </value>
        public double ZoomCoef
        {
            get { return _zoomCoef; }
            // Zero and negative zoom values are silently ignored, so the previous zoom stays in
            // effect.
            set { if (value > 0) { _zoomCoef = value; } }
        }

        /// <summary>
        /// Gets or sets the zoom minimum unit.
        /// </summary>
        /// <value>
        /// The zoom minimum unit.
        /// </value>
        public double ZoomMinUnit { get; set; }

        private double _zoomCoef;

        /// <summary>
        /// Gets or sets use blur.
        /// </summary>
        /// <value>
        /// Determines whether the image will by blurred.
        /// </value>
        public bool UseBlur { get; set; }

        /// <summary>
        /// Gets or sets the blur coefficient.
        /// </summary>
        /// <value>
        /// The blur coefficient.
        /// </value>
        public double BlurCoefficient { get; set; }

        /// <summary>
        /// Gets or sets the aspect X.
        /// </summary>
        /// <value>
        /// The aspect X.
        /// </value>
        public double AspectX { get; set; }

        /// <summary>
        /// Gets or sets the aspect Y.
        /// </summary>
        /// <value>
        /// The aspect Y.
        /// </value>
        public double AspectY { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences"/> class.
        /// </summary>
        protected DrawPreferences()
        {
            // reset is virtual, so from here the derived override runs before the derived
            // constructor body.
            reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences"/> class.
        /// </summary>
        /// <param name="drawPrefs">The draw preferences to copy.</param>
        protected DrawPreferences(DrawPreferences drawPrefs)
        {
            BlurCoefficient = drawPrefs.BlurCoefficient;
            UseBlur = drawPrefs.UseBlur;
            ZoomCoef = drawPrefs.ZoomCoef;
            ZoomMinUnit =drawPrefs.ZoomMinUnit;
            AspectX = drawPrefs.AspectX;
            AspectY = drawPrefs.AspectY;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences" /> class.
        /// </summary>
        /// <param name="info">The information.</param>
        protected DrawPreferences(MxSerializationInfo info)
        {
            // These older keys are read with no default, so data without them fails to load.
            ZoomCoef = info.GetDouble("zoomCoef");
            ZoomMinUnit =info.GetDouble("zoomMinUnit");
            UseBlur = info.GetBoolean("useBlur");
            BlurCoefficient = info.GetDouble("blurCoefficient");
            // Missing aspect keys fall back to 1, keeping an unscaled aspect for data saved before
            // they existed.
            AspectX = info.Get<double>(ASPECT_X_ATTR, 1);
            AspectY = info.Get<double>(ASPECT_Y_ATTR, 1);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public virtual void reset()
        {
            ZoomCoef = 3;
            ZoomMinUnit = 0.8;
            UseBlur = true;
            BlurCoefficient = 0.5;
            AspectX = 1;
            AspectY = 1;
        }

        // Base override methods =============================================

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="info">The information used for serialization.</param>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            // The backing field is written directly; it holds the same value the getter returns.
            info.AddValue("zoomCoef", _zoomCoef);
            info.AddValue("zoomMinUnit", ZoomMinUnit);
            info.AddValue("useBlur", UseBlur);
            info.AddValue("blurCoefficient", BlurCoefficient);
            info.AddValue(ASPECT_X_ATTR, AspectX);
            info.AddValue(ASPECT_Y_ATTR, AspectY);
        }
    }
}
