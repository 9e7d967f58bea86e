using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System;

namespace BrisaVo.App.Settings
{
    /// <summary>
    /// Settings of 3D drawers.
    /// </summary>
    /// <seealso cref="DrawPreferences" />
    [SerializationGuid("89C9E78B-CF8E-4b2f-A200-D93AF5E683A3")]
    [SerializationVersion(1)]
    public class DrawPreferences3D : DrawPreferences
    {
        /// <summary>
        /// Gets or sets the vertical degree.
        /// </summary>
        /// <value>
        /// The vertical degree.
        /// </value>
        public double VerticalDegree { get { return _verticalDegree; } set { if (value<=180 & value>=-180) { _verticalDegree = value; } } }

        /// <summary>
        /// Gets or sets a value indicating whether draw is fliped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if fliped; otherwise, <c>false</c>.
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
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>
        /// The scale factor.
        /// </value>
        public double ScaleFactor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [filled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [filled]; otherwise, <c>false</c>.
        /// </value>
        public bool Filled { get; set; }

        /// <summary>
        /// Gets or sets the cell split factor.
        /// </summary>
        /// <value>
        /// The cell split factor.
        /// </value>
        public int CellSplitFactor { get { return _cellSplitFactor; } set { if (value>0) { _cellSplitFactor = value; } } }

        /// <summary>
        /// Gets or sets a value indicating whether [use interpolation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use interpolation]; otherwise, <c>false</c>.
        /// </value>
        public bool UseInterpolation { get; set; }


        /// <summary>
        /// Kept within -359 to 359 by remainder; a negative value keeps its sign, for example -370
        /// becomes -10.
        /// </summary>
        public int AngleXY
        {
            get { return _angleXy; }
            set { _angleXy = value%360; }
        }

        /// <summary>
        /// Kept within -89 to 89; setting 90 stores 0 and 135 stores 45.
        /// </summary>
        public int AngleZ {
            get { return _angleZ; }
            set { _angleZ = value%90; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences3D"/> class.
        /// </summary>
        public DrawPreferences3D()
        {
            // Runs the 3D reset, which overrides zoom to 1 instead of the base default of 3.
            reset();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences3D"/> class.
        /// </summary>
        /// <param name="dp3D">The DP3D.</param>
        protected DrawPreferences3D(DrawPreferences3D dp3D)
            : base(dp3D)
        {
            Flip = dp3D.Flip;
            DrawGrid = dp3D.DrawGrid;
            // The setter ignores values outside -180 to 180, so an out-of-range source leaves the
            // field at 0.
            VerticalDegree = dp3D.VerticalDegree;
            ScaleFactor = dp3D.ScaleFactor;
            Filled = dp3D.Filled;
            CellSplitFactor = dp3D.CellSplitFactor;
            UseInterpolation = dp3D.UseInterpolation;
            AngleXY = dp3D.AngleXY;
            AngleZ = dp3D.AngleZ;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawPreferences3D"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        protected DrawPreferences3D(MxSerializationInfo info)
            : base(info)
        {
            // All these keys are read without defaults, so each must be present in the data.
            Flip = info.GetBoolean("flip");
            DrawGrid = info.GetBoolean("drawGrid");
            VerticalDegree = info.GetDouble("verticalDegree");
            ScaleFactor = info.GetDouble("scaleFactor");
            Filled = info.GetBoolean("filled");
            CellSplitFactor = info.GetInt32("cellSplitFactor");
            UseInterpolation = info.GetBoolean("useInterpolation");
            // The angle may be stored as an int or as a double; if the int read throws, a double
            // read is tried and truncated.
            if (info.ContainsName("angleXY"))
            {
                try
                {
                    AngleXY = info.GetInt32("angleXY");
                }
                catch (Exception)
                {
                    AngleXY = (int) info.GetDouble("angleXY");
                }
            }
            else
            {
                // Missing angleXY loads as 0, while reset uses 45, so a loaded setting can differ
                // from a fresh one.
                AngleXY = 0;
            }

            if (info.ContainsName("angleZ"))
            {
                try
                {
                    AngleZ = info.GetInt32("angleZ");
                }
                catch (Exception)
                {
                    AngleZ = (int) info.GetDouble("angleZ");
                }
            }
            else
            {
                // Missing angleZ loads as 45, the same as the reset default.
                AngleZ = 45;
            }
        }

        /// <summary>
        /// Clones the settings.
        /// </summary>
        /// <returns></returns>
        public override AbstractSettings CloneSettings()
        {
            return new DrawPreferences3D(this);
        }

        // Virtual members ====================================================

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void reset()
        {
            // Base reset first; the 3D values below then override ZoomCoef and BlurCoefficient.
            base.reset();
            // Flip and DrawGrid are each assigned twice; the later assignments, both true, are the
            // ones that remain.
            Flip = true;
            DrawGrid = false;
            VerticalDegree = 45;
            ZoomCoef = 1;
            BlurCoefficient = .5;
            DrawGrid = true;
            ScaleFactor = .001;
            Flip = true;
            Filled = true;
            CellSplitFactor = 1;
            UseInterpolation = true;
            AngleXY = 45;
            AngleZ = 45;
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="info">The information used for serialization.</param>
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("flip", Flip);
            info.AddValue("drawGrid", DrawGrid);
            info.AddValue("verticalDegree", VerticalDegree);
            info.AddValue("scaleFactor", ScaleFactor);
            info.AddValue("filled", Filled);
            info.AddValue("cellSplitFactor", CellSplitFactor);
            info.AddValue("useInterpolation", UseInterpolation);
            // Angles are written as ints, which the int read path in the serialization constructor
            // accepts first.
            info.AddValue("angleXY", AngleXY);
            info.AddValue("angleZ", AngleZ);
        }

        private double _verticalDegree;
        private int _cellSplitFactor;
        private int _angleXy;
        private int _angleZ;
    }
}
