/*
 * Groups the player, 2D drawing, 3D drawing, histogram, chart and status bar settings so they can
 * be created, cloned and stored as one object. Clone gives each member its own copy through
 * CloneSettings. GetObjectData writes each member under its own key. Player settings are always
 * loaded; the other five are loaded only when "painterSettings_Values" is absent.
 */
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Settings
{
    [SerializationGuid("3858BDBA-E134-4163-ACAC-9CA84D8B2C48")]
    [SerializationVersion(1)]
    public class SettingsPack : IMxSerializable
    {
        private const string STATUS_BAR_ATTR = "statusBar";
        public ChartPreferences ChartPrefs;
        public SessionPlayerSettings PlayerSettings { get; set; }
        public DrawPreferences2D DrawPrefs2D { get; set; }
        public DrawPreferences3D DrawPrefs3D { get; set; }
        public BrisaVo.Core.Visualization.HistogramPreferences HistogramPrefs { get; set; }
        public StatusBarPreferences StatusBarPreferences { get; set; }

        public SettingsPack()
        {
            DrawPrefs2D = new DrawPreferences2D();
            DrawPrefs3D = new DrawPreferences3D();
            HistogramPrefs = new Core.Visualization.HistogramPreferences();
            ChartPrefs = new ChartPreferences();
            PlayerSettings = new SessionPlayerSettings();
            StatusBarPreferences = new StatusBarPreferences();
        }

        protected SettingsPack(SettingsPack pack)
        {
            // Each CloneSettings result is cast back to the member's type; a null member in the
            // source pack throws here.
            DrawPrefs2D = (DrawPreferences2D)pack.DrawPrefs2D.CloneSettings();
            DrawPrefs3D = (DrawPreferences3D)pack.DrawPrefs3D.CloneSettings();
            HistogramPrefs = (BrisaVo.Core.Visualization.HistogramPreferences)pack.HistogramPrefs.CloneSettings();
            ChartPrefs = (ChartPreferences)pack.ChartPrefs.CloneSettings();
            PlayerSettings = (SessionPlayerSettings)pack.PlayerSettings.CloneSettings();
            StatusBarPreferences = (StatusBarPreferences) pack.StatusBarPreferences.CloneSettings();
        }

        protected SettingsPack(MxSerializationInfo info)
        {
            PlayerSettings = (SessionPlayerSettings) info.GetValue("playerSettings");

            // When painterSettings_Values exists, only the player settings are loaded here and the
            // other preferences take their defaults.
            if (!info.ContainsName("painterSettings_Values"))
            {
                // Old format
                DrawPrefs2D = (DrawPreferences2D) info.GetValue("drawPref2D");
                DrawPrefs3D = (DrawPreferences3D) info.GetValue("drawPref3D");
                HistogramPrefs =
                    (BrisaVo.Core.Visualization.HistogramPreferences) info.GetValue("histogramPrefs");
                ChartPrefs = (ChartPreferences) info.GetValue("chartPrefs");
                // Unlike the other members, the status bar uses a default, so data without
                // "statusBar" still loads.
                StatusBarPreferences = (StatusBarPreferences) info.Get<object>(STATUS_BAR_ATTR, new StatusBarPreferences());
            }
            else
            {
                // Fresh defaults ensure that no member is left null when stored values are
                // skipped.
                DrawPrefs2D = new DrawPreferences2D();
                DrawPrefs3D = new DrawPreferences3D();
                HistogramPrefs = new Core.Visualization.HistogramPreferences();
                ChartPrefs = new ChartPreferences();
                StatusBarPreferences = new StatusBarPreferences();
            }
        }

        public SettingsPack Clone()
        {
            return new SettingsPack(this);
        }

        /// <summary>
        /// Never writes "painterSettings_Values", so a pack saved here always reloads through the
        /// branch that reads all six members.
        /// </summary>
        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("playerSettings", PlayerSettings);
            info.AddValue("drawPref2D", DrawPrefs2D);
            info.AddValue("drawPref3D", DrawPrefs3D);
            info.AddValue("histogramPrefs", HistogramPrefs);
            info.AddValue("chartPrefs", ChartPrefs);
            info.AddValue(STATUS_BAR_ATTR, StatusBarPreferences);
        }
    }
}
