/*
 * String helpers for CryptoManager encryption, salted SHA-256 hashing, checks for "null" text and
 * JSON, and trimming trailing slashes from URLs.
 */
using EpsilonHR.API.Security;
using Microsoft.Maui.Platform;

namespace CardScanner.Extensions;

public static class StringExtensions
{
    #region Static Methods

    public static string Encrypt(this string input)
    {
        // An empty string still goes to CryptoManager; only null becomes empty.
        if (input != null)
            return CryptoManager.Encrypt(input);
        
        return string.Empty;
    }

    public static string Decrypt(this string input)
    {
        // Both null and empty return empty without calling CryptoManager.
        if (!string.IsNullOrEmpty(input))
            return CryptoManager.Decrypt(input);
        
        return string.Empty;
    }

    /// <summary>
    /// The salt is appended to the text before hashing. The 32 digest bytes become 64 uppercase hex
    /// characters, for example bytes AB 01 give "AB-01" and then "AB01".
    /// </summary>
    public static string HashString(this string text, string salt = "")
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;


        // Uses SHA256 to create the hash
        var hashBytes = System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(text + salt));

        // Convert the byte array to string format
        return BitConverter.ToString(hashBytes).Replace("-", string.Empty);
    }

    /// <summary>
    /// Calls Trim on value, so a null string throws. Text such as " NULL " trims and lowercases to
    /// "null" and returns false.
    /// </summary>
    public static bool IsNotNullValue(this string value)
    {
        return !string.IsNullOrEmpty(value.Trim()) && value.Trim().ToLower() != "null";
    }

    public static bool IsValidJson(this string strInput)
    {
        if (string.IsNullOrWhiteSpace(strInput))
            return false;

        var s = strInput.Trim();
        // Only objects and arrays pass this check, so valid JSON such as 42 or "text" returns
        // false without being parsed.
        if (s.StartsWith("{") && s.EndsWith("}") ||
            s.StartsWith("[") && s.EndsWith("]"))
        {
            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(s);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException jex)
            {
                Console.WriteLine(jex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
        }

        return false;
    }

    public static string RemoveEndSlashFromUrl(this string endPoint)
    {
        return !string.IsNullOrEmpty(endPoint) && endPoint.EndsWith("/") ? endPoint.TrimEnd('/') : endPoint;
    }

    #endregion
}
