namespace Golf.Repo.Sessions
{
    /// <summary>
    /// Maps a board's product id to the device type name kept in session records, and back.
    /// The maker's own names are not in the project: "Balance Plate", the name of records saved
    /// before the field existed, stands for product id 0, and any other id is named by its number.
    /// </summary>
    public static class DeviceMap
    {
        private static readonly DeviceMapEntry Default = new DeviceMapEntry("0", "Balance Plate");

        public static DeviceMapEntry Parse(string code)
        {
            return string.IsNullOrEmpty(code) || code == Default.Code ? Default : new DeviceMapEntry(code, code);
        }

        public static DeviceMapEntry ParseByName(string name)
        {
            return int.TryParse(name, out _) ? Parse(name) : Default;
        }
    }

    public class DeviceMapEntry
    {
        public DeviceMapEntry(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }
        public string Name { get; }
    }
}
