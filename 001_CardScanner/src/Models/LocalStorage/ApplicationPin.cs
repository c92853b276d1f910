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
    }
}
