/*
 * Picks the back or front camera; Back is the zero, default value.
 */
namespace CardScanner
{
    public enum CameraType
    {
        Back,
        Front
    }
}
