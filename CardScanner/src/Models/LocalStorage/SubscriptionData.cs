using SQLite;
using HRMobileAPIs.Commons;

namespace CardScanner.Models.LocalStorage
{
    /// <summary>
    /// A subscription saved locally. It also acts as an item in a popup selector.
    /// </summary>
    [Table("SubscriptionData")]
    public class SubscriptionData : IPopupSelectorItem
    {
        /// <summary>
        /// Primary Key - Subscription Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Subscription status.
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Subscription invoice.
        /// </summary>
        public string ItemIdentifier { get; set; }

        /// <summary>
        /// Subscription invoice.
        /// </summary>
        public string ItemDescription { get; set; }

        /// <summary>
        /// Subscription name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        public string SubscriptionUserId { get; set; }

        /// <summary>
        /// Application or user identifier.
        /// </summary>
        public string AppIdentifier { get; set; }

        /// <summary>
        /// Api 1.
        /// </summary>
        public string Url1 { get; set; }

        /// <summary>
        /// Api 2.
        /// </summary>
        public string Url2 { get; set; }

        /// <summary>
        /// Subscription image url.
        /// </summary>
        public string ItemImageUrl { get; set; }

        /// <summary>
        /// Subscription notification A.
        /// </summary>
        public string UserDefText01 { get; set; }

        /// <summary>
        /// Subscription notification B.
        /// </summary>
        public string UserDefText02 { get; set; }

        /// <summary>
        /// Subscription notification C.
        /// </summary>
        public string UserDefText03 { get; set; }

        /// <summary>
        /// Subscription notification D.
        /// </summary>
        public string UserDefText04 { get; set; }

        /// <summary>
        /// Subscription is default
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Subscription expiration date.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Indicates if there are pending notifications
        /// </summary>
        public bool HasPendingNotifications { get; set; }

    }
}
