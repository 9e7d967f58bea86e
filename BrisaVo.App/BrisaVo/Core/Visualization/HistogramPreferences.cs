/*
 * Holds the histogram display settings (bar count, a bar for zeros, coloured bars and autoscaling)
 * and moves them through the MxSerializationInfo key–value store. GetObjectData writes four keys
 * and the deserializing constructor reads them back, giving a default for any key that is missing.
 * CloneSettings builds an independent copy through the protected copy constructor. A bar count of
 * 0 is never kept, because the BarsQt setter turns it into 10.
 */
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Histogram preferences
    /// </summary>
    [SerializationGuid("AE29E656-AF04-49c6-A8D1-794C43739D19")]
    [SerializationVersion(1)]
    public class HistogramPreferences : AbstractSettings
    {
        private int barsQt;

        public HistogramPreferences()
        {
            BarForZeros = false;
            BarsQt = 10;
            this.IsColorBars = true;
            this.NeedAutoscale = true;
        }

        protected HistogramPreferences(HistogramPreferences hdp)
        {
            this.BarForZeros = hdp.BarForZeros;
            this.BarsQt = hdp.BarsQt;
            this.IsColorBars = hdp.IsColorBars;
            this.NeedAutoscale = hdp.NeedAutoscale;
        }

        protected HistogramPreferences(MxSerializationInfo info) : base(info)
        {
            // A missing key reads as false.
            this.BarForZeros = info.ContainsName("BarForZeros") && info.GetBoolean("BarForZeros");
            // A stored zero falls back to 10.
            this.BarsQt = info.ContainsName("barsQt") ? (info.GetInt32("barsQt") == 0 ? 10 : info.GetInt32("barsQt")) : 10;
            // The colour-bar flag is stored under the key "displayType", and when that key is
            // absent the flag defaults to true.
            this.IsColorBars = !info.ContainsName("displayType") || info.GetBoolean("displayType");
            // A missing key gives false here, whereas a new instance starts with NeedAutoscale set
            // to true.
            this.NeedAutoscale = info.ContainsName("needAutoscale") && info.GetBoolean("needAutoscale");
        }

        public int BarsQt
        {
            get
            {
                return barsQt;
            }
            set
            {
                // Only 0 is replaced; negative counts are stored as given.
                barsQt = value;
                if (barsQt == 0)
                {
                    barsQt = 10;
                }
            }
        }
        public bool BarForZeros { get; set; }
        public bool IsColorBars { get; set; }
        public bool NeedAutoscale { get; set; }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);

            info.AddValue("BarForZeros", BarForZeros);
            info.AddValue("barsQt", BarsQt);
            // The key name must stay "displayType" to match the reader in the deserializing
            // constructor.
            info.AddValue("displayType", IsColorBars);
            info.AddValue("needAutoscale", NeedAutoscale);
        }

        public override AbstractSettings CloneSettings()
        {
            return new HistogramPreferences(this);
        }
    }
}
