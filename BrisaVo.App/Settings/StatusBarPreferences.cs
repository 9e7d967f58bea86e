/*
 * Stores the settings for the status bar: on/off flags for each frame and sensel statistic, plus
 * the window in seconds for sensel statistics. Instances are cloned through a copy constructor and
 * saved and restored through MxSerializationInfo under fixed keys.
 */
using BrisaVo.SDK.Models;
using System.ComponentModel;

using BrisaVo.SDK.Serialization;



namespace BrisaVo.App.Settings
{
    [SerializationGuid( "55D2515B-1058-4351-A432-7D0F49E87C22" )]
    [SerializationVersion( 1 )]
    public class StatusBarPreferences : AbstractSettings
    {
        /// <summary>
        /// These keys name the fields that are read with a fallback of false, so records without
        /// them still load.
        /// </summary>
        private const string ACTIVE_SENSELS_COUNT_ATTR = "ActiveSenselsCount";
        private const string CONTACT_AREA_ATTR = "contactArea";

        [DisplayName( "Min value" ), Description( "Minimal pressure on the current frame" ), Category( "Frame Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool MinValue
        {
            get;
            set;
        }

        [DisplayName( "Max value" ), Description( "Maximal pressure on the current frame" ), Category( "Frame Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool MaxValue
        {
            get;
            set;
        }

        [DisplayName( "Average pressure" ), Description( "Average pressure on the current frame" ), Category( "Frame Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool AvgPressure
        {
            get;
            set;
        }

        [DisplayName( "Absolute time" ), Description( "Absolute time when the current frame was recorded" ), Category( "Frame Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool AbsoluteTime
        {
            get;
            set;
        }

        /// <summary>
        /// The &lt;StatTime&gt; in these descriptions refers to the StatTime property below.
        /// </summary>
        [DisplayName( "Maximum" ), Description( "Maximal pressure on the cell under mouse pointer over last <StatTime> seconds" ), Category( "Sensel Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool SenselMax
        {
            get;
            set;
        }

        [DisplayName( "Minimum" ), Description( "Minimal pressure on the cell under mouse pointer over last <StatTime> seconds" ), Category( "Sensel Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool SenselMin
        {
            get;
            set;
        }

        [DisplayName("Total Pressure"), Description("Total pressure on the current frame"), Category("Frame Info"), TypeConverter(typeof(PropertyClassConverter))]
        public bool TotalPressure
        {
            get;
            set;
        }

        [DisplayName( "Contact Area" ), Description( "Area of contact on the sensor surface" ), Category( "Frame Info" ), TypeConverter(typeof(PropertyClassConverter))]
        public bool ContactArea
        {
            get;
            set;
        }

        [DisplayName("Count of Active Sensels"), Description("Area of contact on the sensor surface"), Category("Frame Info"), TypeConverter(typeof(PropertyClassConverter))]
        public bool ActiveSenselsCount
        {
            get;
            set;
        }

        /// <summary>
        /// A window length in seconds, set to 1 by the parameterless constructor.
        /// </summary>
        [Description( "Number of seconds over which the statistic will be gathered." ), Category( "Sensel Info" )]
        public int StatTime
        {
            get;
            set;
        }

        /// <summary>
        /// Every flag starts false, so no statistic is shown until one is enabled.
        /// </summary>
        public StatusBarPreferences()
        {
            StatTime = 1;
        }

        /// <summary>
        /// Used by CloneSettings. Any new property has to be added here, in the serialization
        /// constructor and in GetObjectData, or it is lost when cloning or saving.
        /// </summary>
        protected StatusBarPreferences( StatusBarPreferences prefs )
        {
            MinValue = prefs.MinValue;
            MaxValue = prefs.MaxValue;
            AvgPressure = prefs.AvgPressure;
            AbsoluteTime = prefs.AbsoluteTime;
            SenselMax = prefs.SenselMax;
            SenselMin = prefs.SenselMin;
            TotalPressure = prefs.TotalPressure;
            ContactArea = prefs.ContactArea;
            ActiveSenselsCount = prefs.ActiveSenselsCount;
            StatTime = prefs.StatTime;
        }

        /// <summary>
        /// The first six flags and statTime are read without a fallback value, so a record must
        /// contain them. totalPressure, contactArea and the active-sensels flag default to false
        /// when they are absent.
        /// </summary>
        protected StatusBarPreferences( MxSerializationInfo info )
        {
            MinValue = info.GetBoolean( "minValue" );
            MaxValue = info.GetBoolean( "maxValue" );
            AvgPressure = info.GetBoolean( "avgPressure" );
            AbsoluteTime = info.GetBoolean( "absoluteTime" );
            SenselMax = info.GetBoolean( "senselMax" );
            SenselMin = info.GetBoolean( "senselMin" );
            TotalPressure = info.Get<bool>( "totalPressure", false );
            ContactArea = info.Get<bool>(CONTACT_AREA_ATTR, false);
            ActiveSenselsCount = info.Get<bool>(ACTIVE_SENSELS_COUNT_ATTR, false);
            StatTime = info.GetInt32( "statTime" );
        }

        /// <summary>
        /// Returns a separate object, so later edits to the clone do not change this instance.
        /// </summary>
        public override AbstractSettings CloneSettings()
        {
            return new StatusBarPreferences( this );
        }

        /// <summary>
        /// Base data is written first, then each value under the same key the serialization
        /// constructor reads.
        /// </summary>
        public override void GetObjectData( MxSerializationInfo info )
        {
            base.GetObjectData( info );

            info.AddValue( "minValue", MinValue );
            info.AddValue( "maxValue", MaxValue );
            info.AddValue( "avgPressure", AvgPressure );
            info.AddValue( "absoluteTime", AbsoluteTime );
            info.AddValue( "senselMax", SenselMax );
            info.AddValue( "senselMin", SenselMin );
            info.AddValue("totalPressure", TotalPressure);
            info.AddValue( CONTACT_AREA_ATTR, ContactArea);
            info.AddValue(ACTIVE_SENSELS_COUNT_ATTR, ActiveSenselsCount);
            info.AddValue( "statTime", StatTime );
        }
    }
}
