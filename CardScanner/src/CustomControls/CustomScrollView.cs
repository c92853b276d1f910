/*
 * ScrollView subclass that adds no behaviour; its constructor is empty.
 */
namespace CardScanner.CustomControls;

public class CustomScrollView : ScrollView
{
    public CustomScrollView()
    {
      
    }
}
