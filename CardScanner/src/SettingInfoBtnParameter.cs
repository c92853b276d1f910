/*
 * Setting keys from AlwaysOn to DeviceType; their values follow declaration order from zero.
 */
namespace CardScanner
{
    public enum SettingInfoBtnParameter
    {
        AlwaysOn,
        QuickMode,
        WarningSound,
        ConfirmationPage,
        LanguageSelection,
        DefaultCamera,
        CameraViewType,
        DeviceType
    }
}
