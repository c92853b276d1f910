/*
 * Two languages; Greek is the zero, default value.
 */
namespace CardScanner
{
    public enum Language
    {
        Greek,
        English
    }
}
