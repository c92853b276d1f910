/*
 * Two camera view kinds; Native is the zero, default value.
 */
namespace CardScanner
{
    public enum CameraViewType
    {
        Native,
        ZXing,
    }
}
