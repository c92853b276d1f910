/*
 * Severity levels, each carrying a Description attribute with its digit as text.
 */
using System.ComponentModel;

namespace CardScanner
{
    public enum AlertLevels
    {
        [Description("0")]
        Info,
        [Description("1")]
        Warning,
        [Description("2")]
        Error,
    }
}
