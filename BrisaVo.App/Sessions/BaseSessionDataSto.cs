/*
 * Holds session metadata as flat properties and moves it between a live ISessionData or a
 * serialized record and MxSerializationInfo. One Create overload reads a stored record and fills
 * defaults for missing keys. The other snapshots a live session. Serialize writes the fields back
 * under the same keys, together with fixed header values.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;



namespace BrisaVo.App.Sessions
{
    internal class BaseSessionDataSto
    {
        /// <summary>
        /// These key constants are shared by Create and Serialize so that reading and writing
        /// agree; the literal keys used elsewhere must match in both places too.
        /// </summary>
        private const string UNITS_ATTR = "units";
        private const string DEVICE_SN_ATTR = "device_sn";
        private const string FIRMWARE_VERSION_ATTR = "firmware_version";
        private const string COMMENTS_ATTR = "Comments";

        public Size FrameSize
        {
            get;
            set;
        }

        public BrisaVoDataUnits Units
        {
            get;
            set;
        }

        public DrawnMaskCollection Selections
        {
            get;
            set;
        }

        public string SdkVersion
        {
            get;
            set;
        }

        public string Comments
        {
            get;
            set;
        }

        public string FirmwareVersion
        {
            get;
            set;
        }

        public string DeviceSn
        {
            get;
            set;
        }

        public IMexDevice Device
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// When a key is missing, the values fall back to a 0x0 size, Pressure units, a null name,
        /// "N/A" for serial and firmware, and empty comments. Device and selections are read
        /// without any fallback value.
        /// </summary>
        public static BaseSessionDataSto Create( MxSerializationInfo info )
        {
            return new BaseSessionDataSto
            {
                FrameSize = new Size( info.Get<int>( "framesWidth", 0 ), info.Get<int>( "framesHeight", 0 ) ),
                Units = (BrisaVoDataUnits) info.Get<int>( UNITS_ATTR, (int) BrisaVoDataUnits.Pressure ),
                Name = info.Get<string>( "name", null ),
                Device = (IMexDevice) info.GetValue( "device" ),
                Selections = (DrawnMaskCollection) info.GetValue( "selections" ),
                DeviceSn = info.Get<string>( DEVICE_SN_ATTR, "N/A" ),
                FirmwareVersion = info.Get<string>( FIRMWARE_VERSION_ATTR, "N/A" ),
                SdkVersion = info.GetApplicationVersion(),
                Comments = info.Get<string>(COMMENTS_ATTR, "")
            };
        }

        /// <summary>
        /// DeviceInfo is dereferenced here, so the session must supply a non-null one.
        /// </summary>
        public static BaseSessionDataSto Create(ISessionData data)
        {
            return new BaseSessionDataSto
            {
                FrameSize = data.FrameSize,
                Units = data.Units,
                Name = data.Name,
                Device = data.Device,
                DeviceSn = data.DeviceInfo.SerialNumber,
                FirmwareVersion = data.DeviceInfo.FirmwareVersion,
                SdkVersion = data.SdkVersion,
                Comments = data.Comments,
                Selections = data.Selections
            };
        }

        /// <summary>
        /// Type, calibrate and framesCount are written as fixed values whatever the state, and no
        /// frames are written. The version comes from WriteApplicationVersion rather than the
        /// SdkVersion property.
        /// </summary>
        public void Serialize(MxSerializationInfo info)
        {
            info.AddValue("type", (int)SessionDataType.Ssd);
            info.AddValue("calibrate", true);
            info.AddValue("framesCount", 0);
            info.AddValue("name", Name);
            info.AddValue("framesHeight", FrameSize.Height);
            info.AddValue("framesWidth", FrameSize.Width);
            info.AddValue(UNITS_ATTR, (int)Units);
            info.AddValue("device", Device);
            info.AddValue("selections", Selections);
            info.AddValue(COMMENTS_ATTR, Comments);
            info.AddValue(DEVICE_SN_ATTR, DeviceSn);
            info.AddValue(FIRMWARE_VERSION_ATTR, FirmwareVersion);
            info.WriteApplicationVersion();
        }
    }
}
