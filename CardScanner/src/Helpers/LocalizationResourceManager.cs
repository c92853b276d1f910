/*
 * A singleton that looks up localized resources by key and switches the lookup culture, notifying
 * bindings when it does.
 */
using CardScanner.Resources.Languages;
using CardScanner.Utilities;
using System.ComponentModel;
using System.Globalization;

namespace CardScanner.Helpers
{
    internal class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();
        private LocalizationResourceManager()
        {
            Utils.WhichLanguageToSet();
        }

        /// <summary>
        /// A key missing for the current culture yields an empty byte array, not null.
        /// </summary>
        public object this[string resourceKey]
            => AppResources.ResourceManager.GetObject(resourceKey, AppResources.Culture) ?? Array.Empty<byte>();

        public event PropertyChangedEventHandler? PropertyChanged;

        public void SetCulture(CultureInfo culture)
        {
            AppResources.Culture = culture;
            // A null property name tells listeners that all properties changed, so bindings
            // through the indexer reread every key.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
