/*
 * Grid subclass that adds no layout or behaviour; its constructor is empty.
 */
namespace CardScanner.CustomControls;

public class KeyboardView : Grid
{
    public KeyboardView()
    {
      
    }
}
