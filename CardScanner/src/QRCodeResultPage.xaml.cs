/*
 * Shows a scanned QR code's result using the injected view model as binding context, enlarges the
 * new-statement button on JOYA devices, tints the connectivity icon red, and hands back-button
 * navigation to the view model.
 */
using CommunityToolkit.Maui.Behaviors;
using TinyMvvm;

namespace CardScanner;

public partial class QRCodeResultPage : TinyView
{
    public QRCodeResultPageModel viewModel;

    public QRCodeResultPage(QRCodeResultPageModel qrCodeResultPageModel)
    {
        InitializeComponent();
        viewModel = qrCodeResultPageModel; 
        BindingContext = viewModel;

        if (App.IsJOYADevice)
        {
            SetupJOYATouchA6Device();
        }
    }

    private void SetupJOYATouchA6Device()
    {
        btnNewStatement.FontSize = 20;
        btnNewStatement.Padding = new Thickness(0,4,0,4);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        connectivityIcon.Behaviors.Add(new IconTintColorBehavior { TintColor = Colors.Red });
    }

    protected override bool OnBackButtonPressed()
    {
        // The override is synchronous, so the async navigation decision runs later on the main
        // thread.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await viewModel.DecideWhereToNavigate();
        });

        // Returning true stops the default back navigation.
        return true;
    }
}
