/*
 * Code-behind for the QR code overlay view; its constructor only loads the XAML layout.
 */
namespace CardScanner.Views.Flyouts.Home.Scan;

public partial class QRCodeOverlay
{
    public QRCodeOverlay()
    {
        InitializeComponent();
    }
}
