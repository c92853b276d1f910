/*
 * Persists the profile in the Profile SQLite table and keeps a hash of the identity the app is
 * bound to. The hash is built from App state and mirrored in App.profile, profile storage and the
 * HashCode preference. When a newly built hash differs from a non-empty stored preference, app
 * data and log files are deleted first. These methods read and write the App statics, not the
 * instance they are called on.
 */
using CardScanner.Extensions;
using SQLite;

namespace CardScanner.Models.LocalStorage
{
    [Table("Profile")]
    public class Profile
    {
        /// <summary>
        /// Primary Key - Profile Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Subscription name.
        /// </summary>
        public string SubscriptionName { get; set; }

        /// <summary>
        /// Subscription expiration date.
        /// </summary>
        public string SubscriptionExpirationDate { get; set; }

        /// <summary>
        /// Application or user identifier.
        /// </summary>
        public string AppIdentifier { get; set; }

        /// <summary>
        /// The kronos email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The profile hash code.
        /// </summary>
        public string HashCode { get; set; }

        /// <summary>
        /// JSON Web Token expiration.
        /// </summary>
        public DateTime JwtExpiration { get; set; }

        /// <summary>
        /// JWT refresh token.
        /// </summary>
        public string JwtRefreshToken { get; set; }

        /// <summary>
        /// JWT refresh token expiration.
        /// </summary>
        public DateTime JwtRefreshTokenExpiration { get; set; }

        /// <summary>
        /// This is the default for a new Profile; a row read back replaces it with the stored
        /// column.
        /// </summary>
        public string EndPointKronos { get; set; } = "https://myaccount.vendor.example";

        public string ESmartHeaderName { get; set; } = "x-tenant-id";
        public bool NeedsDeviceCheck
        {
            get; set;
        }

        /// <summary>
        /// Creates or gets the existing hash code for profiles.
        /// </summary>
        /// <returns></returns>       
        public async Task<string> BuildHashCodeAsync()
        {
            // The stored preference is the reference. An empty one, as on first run, never
            // triggers the cleanup below.
            var actualHash = Microsoft.Maui.Storage.Preferences.Get("HashCode", "");
            var hash = GetProfileHashCode();
            if (string.Compare(hash, actualHash) != 0 && !string.IsNullOrEmpty(actualHash))
            {
                //Clean up the overused data
                await App.startUpApplicationService.DeleteAppData();
                App.startUpApplicationService.DeleteLogFiles();
            }
            // An empty hash, as for a login type other than SSO or OnPremise, leaves the stored
            // profile and preference unchanged.
            if (!string.IsNullOrEmpty(hash))
            {
                App.profile.HashCode = hash;
                await App.profileStorage.UpdateNewAppProfile(App.profile);
                Microsoft.Maui.Storage.Preferences.Set("HashCode", App.profile.HashCode);
            }

            return hash;

        }

        private static string GetProfileHashCode()
        {
            string hash;
            if (App.loginType == LoginType.SSO)
            {
                hash = $"{App.profile.Email}_{App.profile.AppIdentifier}_{App.CompanyView.BranchΑΑ}".HashString();
            }
            else if (App.loginType == LoginType.OnPremise)
            {
                // Joins the endpoint, branch and company tax number with underscores before
                // hashing.
                hash = $"{App.serverData.EndPoint.RemoveEndSlashFromUrl()}_{App.CompanyView.BranchΑΑ}_{App.CompanyView.CompanyAFM}".HashString();
            }

            else
            {
                hash = string.Empty;
            }

            return hash;

        }
        public async Task<bool> CreateHashCodeIfNotExists()
        {
            try
            {
                // Builds only when no hash was ever stored, so the comparison in
                // BuildHashCodeAsync cannot trigger data deletion from here. Returns true even
                // when nothing was built; any exception gives false.
                if (string.IsNullOrEmpty(Microsoft.Maui.Storage.Preferences.Get("HashCode", "")) && App.profile != null)
                {
                    await App.profile.BuildHashCodeAsync();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public async Task<bool> SetFreshHashCode()
        {
            try
            {
                // Overwrites the stored hash without comparing it to the old one, so unlike
                // BuildHashCodeAsync it never deletes data. Exceptions, such as App.profile being
                // null, give false.
                var hash = GetProfileHashCode();
                App.profile.HashCode = hash;
                await App.profileStorage.UpdateNewAppProfile(App.profile);
                Microsoft.Maui.Storage.Preferences.Set("HashCode", App.profile.HashCode);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
