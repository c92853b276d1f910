using SQLite;
using CardScanner.Extensions;

namespace CardScanner.Models.LocalStorage
{
    /// <summary>
    /// Stored PIN row. The code is kept encrypted in the field and decrypted on read.
    /// </summary>
    [Table("ApplicationPin")]
    public class ApplicationPin
    {
        [PrimaryKey, AutoIncrement]
        public int ApplicationPinId { get; set; }

        private string _pinCode;
        public PinCodeStatus PinCodeStatus { get; set; }

        [Ignore]
        public string PinCode
        {
            get
            {
                return _pinCode.Decrypt();
            }
            set
            {
                // Null and empty values are stored as they are, so they are never encrypted.
                if (string.IsNullOrEmpty(value))
                {
                    _pinCode = value;
                }
                else
                {
                    _pinCode = value.Encrypt();
                }
            }
        }

        /// <summary>
        /// The stored column: it holds the encrypted code. A code stored in plain text by an
        /// earlier version (a PIN has 4 digits, a cipher text more characters) is encrypted as it
        /// is read.
        /// </summary>
        [Column("PinCode")]
        public string EncryptedPinCode
        {
            get
            {
                return _pinCode;
            }
            set
            {
                if (value?.Length > 4)
                {
                    _pinCode = value;
                }
                else
                {
                    PinCode = value;
                }
            }
        }
    }
}
