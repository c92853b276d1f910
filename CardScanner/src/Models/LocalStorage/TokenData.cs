using SQLite;
using System.IdentityModel.Tokens.Jwt;

namespace CardScanner.Models.LocalStorage
{
    /// <summary>
    /// Stored access token. Its expiry is read from the token itself, not stored.
    /// </summary>
    [Table("TokenData")]
    public class TokenData
    {
        /// <summary>
        /// Primary Key - Profile Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Token expiration.
        /// </summary>
        public DateTime JwtExpiration => GetTokenExpiredDate(Token);

        /// <summary>
        /// Token refresh token.
        /// </summary>
        public string JwtRefreshToken { get; set; }

        /// <summary>
        /// Returns the time when the token will expire the epoch time.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>The unix timestamp in UTC of when the token will expire, ort DateTime.MinValue if not found.</returns>
        private static DateTime GetTokenExpiredDate(string token)
        {
            // A blank token gives DateTime.MinValue, so it always reads as expired.
            if (string.IsNullOrWhiteSpace(token))
            {
                return DateTime.MinValue;
            }

            JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();

            // Removes the "Bearer " prefix so the raw JWT can be parsed.
            token = token.Replace("Bearer ", "");
            // Throws if the token has no exp claim or cannot be parsed.
            var expClaim = handler.ReadJwtToken(token).Claims.First(c => c.Type == "exp").Value;

            // exp is in Unix seconds, for example 1700000000 gives 2023-11-14 22:13:20 UTC.
            var result = DateTimeOffset.FromUnixTimeSeconds(long.Parse(expClaim));

            var dateTimeResult = result.UtcDateTime;

            return dateTimeResult;
        }
    }
}
