/*
 * Holds chart display settings and converts them to and from MxSerializationInfo under fixed
 * string keys. The public constructor sets defaults for new settings, the protected one rebuilds
 * an instance from stored values, GetObjectData writes them back, and CloneSettings copies every
 * property into a new instance. Any key rename must be made in both the reading constructor and
 * GetObjectData, or stored values are no longer found.
 */
using System;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;


namespace BrisaVo.App.Settings
{
    [SerializationGuid("CF84CA57-438D-4d46-8872-6CB828B72D2F")]
    [SerializationVersion(1)]
    public class ChartPreferences : AbstractSettings
    {
        private const string QA_PROFILE_ATTR = "qa_profile";


        public int PeriodSec { get; set; }

        public double ZoomCoef { get; set; }

        public int DefaultPeriodSec { get; set; }

        public double FixedMin { get; set; }

        public double FixedMax { get; set; }

        public bool UseFixedMax { get; set; }
        public bool UseFixedMin { get; set; }

        public ChartQaProfile QaProfile { get; set; }

        public ChartPreferences()
        {
            PeriodSec = 10;
            ZoomCoef = 1.5;
            DefaultPeriodSec = 10;
        }

        /// <summary>
        /// Keys read here must match the ones GetObjectData writes; base(info) reads the base
        /// values before any of the keys below.
        /// </summary>
        protected ChartPreferences(MxSerializationInfo info)
            : base(info)
        {
            // A missing key falls back to 1 here, not to the 10, 1.5 and 10 the public constructor
            // sets for new settings.
            PeriodSec = info.Get("periodSec", 1);
            ZoomCoef = info.Get("zoomCoef", 1d);
            DefaultPeriodSec = info.Get("defaultPeriodSec", 1);

            // fixedMin may be stored as a double or as an int; when reading a double throws, it is
            // read as an int instead, and if that throws too the exception leaves the constructor.
            try
            {
                FixedMin = info.GetDouble("fixedMin");
            }
            catch (Exception)
            {
                FixedMin = info.GetInt32("fixedMin");
            }

            // fixedMax is read the same way as fixedMin.
            try
            {
                FixedMax = info.GetDouble("fixedMax");
            }
            catch (Exception)
            {
                FixedMax = info.GetInt32("fixedMax");
            }

            UseFixedMin = info.Get("useFixedMin", false);
            UseFixedMax = info.Get("useFixedMax", false);
            // A missing profile is replaced by a fresh ChartQaProfile rather than left null.
            QaProfile =  info.Get(QA_PROFILE_ATTR, new ChartQaProfile());
        }

        public override AbstractSettings CloneSettings()
        {
            return new ChartPreferences
            {
                PeriodSec = PeriodSec,
                ZoomCoef = ZoomCoef,
                DefaultPeriodSec = DefaultPeriodSec,
                FixedMax = FixedMax,
                FixedMin = FixedMin,
                UseFixedMax = UseFixedMax,
                UseFixedMin = UseFixedMin,
                QaProfile = QaProfile
            };
        }

      public override void GetObjectData(MxSerializationInfo info)
      {
         // Base values are written first, in step with the base(info) call that reads them first.
         base.GetObjectData(info);

         info.AddValue("periodSec", PeriodSec);
         info.AddValue("zoomCoef", ZoomCoef);
         info.AddValue("defaultPeriodSec", DefaultPeriodSec);
         info.AddValue("fixedMin", FixedMin);
         info.AddValue("fixedMax", FixedMax);
         info.AddValue("useFixedMin", UseFixedMin);
         info.AddValue("useFixedMax", UseFixedMax);
         info.AddValue(QA_PROFILE_ATTR, QaProfile);
         info.AddValue("chartType", 0);
        }
   }
}
