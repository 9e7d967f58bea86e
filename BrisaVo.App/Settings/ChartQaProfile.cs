using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Settings
{
    /// <summary>
    /// Represents a person whose weight and deviation were measured.
    /// </summary>
    [SerializationGuid("5176F885-79F8-4564-819B-3F333A6CD421")]
    [SerializationVersion(1)]
    public class ChartQaProfile : IMxSerializable
    {
        /// <summary>
        /// Attribute keys are the names stored in the serialized data; renaming one stops older
        /// saved profiles from restoring that value.
        /// </summary>
        private const string IS_ENABLE_ATTR = "is_enable";
        private const string NAME_ATTR = "name";
        private const string WEIGHT_IN_LB_ATTR = "weight_in_lb";
        private const string DEVIATION_ATTR = "deviation";

        /// <summary>
        /// Gets or sets the name of the person.
        /// </summary>
        /// <value>
        /// The name of the person.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the weight of the person in pounds.
        /// </summary>
        /// <value>
        /// The weight in pounds.
        /// </value>
        public double WeightInLb { get; set; }

        /// <summary>
        /// Gets or sets the deviation of the person.
        /// </summary>
        /// <value>
        /// The deviation.
        /// </value>
        public double Deviation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the profile is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is enable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnable { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartQaProfile"/> class.
        /// </summary>
        public ChartQaProfile()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartQaProfile"/> class.
        /// </summary>
        /// <param name="info">The serialized object.</param>
        protected ChartQaProfile(MxSerializationInfo info)
        {
            // Every read supplies a default, so data missing a key still loads: disabled, empty
            // name, zero weight and zero deviation.
            IsEnable = info.Get<bool>(IS_ENABLE_ATTR, false);
            Name = info.Get<string>(NAME_ATTR, "");
            WeightInLb = info.Get<double>(WEIGHT_IN_LB_ATTR, 0);
            Deviation = info.Get<double>(DEVIATION_ATTR, 0);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <param name="info">The information used for serialization.</param>
        public void GetObjectData(MxSerializationInfo info)
        {
            // Keys written here must match the keys read in the serialization constructor, or the
            // value falls back to its default on load.
            info.AddValue(IS_ENABLE_ATTR, IsEnable);
            info.AddValue(NAME_ATTR, Name);
            info.AddValue(WEIGHT_IN_LB_ATTR, WeightInLb);
            info.AddValue(DEVIATION_ATTR, Deviation);
        }
    }
}
