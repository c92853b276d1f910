/*
 * Shows an alert page bound to the injected model, enlarges its two buttons on one device type,
 * and sends the hardware back button to the model's cancel action.
 */
using TinyMvvm;

namespace CardScanner;

public partial class AlertPage : TinyView
{
    readonly AlertPageModel viewModel;
    public AlertPage(AlertPageModel alertPageModel)
    {
        InitializeComponent();
        viewModel = alertPageModel;
        BindingContext = viewModel;

        if (App.IsJOYADevice)
        {
            SetupJOYATouchA6Device();
        }
    }

    private void SetupJOYATouchA6Device()
    {
        btnContinue.HeightRequest = 50;
        btnCancel.HeightRequest = 50;
    }

    protected override bool OnBackButtonPressed()
    {
        Task.Run(async () => await viewModel.CancelCheckInOut());
        // Returning true stops the platform's own back navigation, and the cancel task is started
        // without being awaited.
        return true;
    }
}
