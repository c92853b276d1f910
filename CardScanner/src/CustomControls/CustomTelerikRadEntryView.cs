/*
 * Telerik RadEntry subclass that exposes an OnBackspace event, which is raised only when a caller
 * invokes OnBackspacePressed.
 */
namespace CardScanner.CustomControls;

public class CustomTelerikRadEntryView : Telerik.Maui.Controls.RadEntry
{
    public delegate void BackspaceEventHandler(object sender, EventArgs e);
    public event BackspaceEventHandler OnBackspace;

    public CustomTelerikRadEntryView()
    {
    }
    public void OnBackspacePressed()
    {
        // Passes null for both sender and arguments, so handlers must not depend on either.
        OnBackspace?.Invoke(null, null);
    }
}
