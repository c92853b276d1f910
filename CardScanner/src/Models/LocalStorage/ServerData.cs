using SQLite;
using CardScanner.Helpers;
using CardScanner.Utilities;

namespace CardScanner.Models.LocalStorage
{
    /// <summary>
    /// Server address row. Under SSO a new instance defaults to the clocking gateway.
    /// </summary>
    [Table("ServerData")]
    public class ServerData
    {
        /// <summary>
        /// Primary Key - Server Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// The API endpoint. The Web/SOAP Service URL.
        /// </summary>
        public string EndPoint { get; set; }

        public ServerData() 
        {
            // Depends on App.loginType at construction time, so it must be set before this object
            // is created.
            if (App.loginType == LoginType.SSO)
            {
                EndPoint = Constants.ClockingEndPoint;
            }
        }
    }
}
