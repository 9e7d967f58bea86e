/*
 * Struct act pairing the SETTINGS_PACK_CHANGED code with a settable SettingsPack payload. Without
 * a ToString override, it prints as its type name.
 */
using _Acts_ = BrisaVo.App.Acts;
using _Settings_ = BrisaVo.App.Settings;

namespace Golf.Bl.Acts
{
    public struct SettingsPackChangedAct : _Acts_.IAct
    {
        public string Code => Act.SETTINGS_PACK_CHANGED;

        public _Settings_.SettingsPack Pack { get; set; }

        public SettingsPackChangedAct(_Settings_.SettingsPack pack)
        {
            Pack = pack;
        }
    }
}
