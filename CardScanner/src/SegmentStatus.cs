/*
 * Two segment filters, All or Pending; All is the zero default.
 */
namespace CardScanner
{
    public enum SegmentStatus
    {
        All,
        Pending,
    }
}
