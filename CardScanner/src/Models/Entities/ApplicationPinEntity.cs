namespace CardScanner.Models.Entities
{
    //the class exist because of the encrypted  pincode, it's public and not private because of ResourceDictionary
    public class ApplicationPinEntity
    {
        /// <summary>
        /// A null PIN row means the PIN is disabled with an empty code.
        /// </summary>
        public ApplicationPinEntity(LocalStorage.ApplicationPin applicationPin)
        {
            if (applicationPin == null)
            {
                DecryptedPinCode = string.Empty;
                PinCodeStatus = PinCodeStatus.Disabled;
            }
            else
            {
                // This holds the decrypted value, since the PinCode getter decrypts.
                DecryptedPinCode = applicationPin.PinCode;
                PinCodeStatus = applicationPin.PinCodeStatus;
            }
        }

        public string DecryptedPinCode { get; set; }
        public PinCodeStatus PinCodeStatus { get; set; }
    }
}
