/*
 * Modes for navigation data; Normal is the zero, default value.
 */
namespace CardScanner
{
    public enum NavDataModes
    {
        Normal,
        InvalidData,
        NotValidQRCode
    }
}
