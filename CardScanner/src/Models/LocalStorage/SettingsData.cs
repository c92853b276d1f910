using SQLite;

namespace CardScanner.Models.LocalStorage
{
    /// <summary>
    /// Terminal settings row with the display, camera, sound, quick mode, device mode and language
    /// choices.
    /// </summary>
    [Table("SettingsData")]
    public class SettingsData
    {
        /// <summary>
        /// Primary Key - Current Selected Settings Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Indicates AlwaysOnDisplay settings..
        /// </summary>
        public bool AlwaysOnDisplay { get; set; }

        /// <summary>
        /// Indicates MustShowIntermediateConfirmationPage settings.
        /// </summary>
        public bool MustShowIntermediateConfirmationPage { get; set; }

        /// <summary>
        /// Indicates IsBackCameraEnabledFirst settings.
        /// </summary>
        public bool IsBackCameraEnabledFirst { get; set; }

        /// <summary>
        /// Indicates IsWarningSoundEnabled settings.
        /// </summary>
        public bool IsWarningSoundEnabled { get; set; }

        /// <summary>
        /// Indicates IsQuickModeEnabled settings.
        /// </summary>
        public bool IsQuickModeEnabled { get; set; }

        /// <summary>
        /// Indicates the Device3ModeType settings.
        /// </summary>
        public Device3ModeType Device3ModeType { get; set; }

        /// <summary>
        /// Indicates the selected language.
        /// </summary>
        public int SelectedLanguage { get; set; }
        /// <summary>
        /// Stored as an int instead of an enum.
        /// </summary>
        public int CameraViewType { get; set; }

    }
}
