using BarcodeScanning;
using CardScanner.Extensions;
using CardScanner.ViewModels;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using System.Windows.Input;
using TinyMvvm;
using ContentPage = Microsoft.Maui.Controls.ContentPage;
using Grid = Microsoft.Maui.Controls.Grid;
using Label = Microsoft.Maui.Controls.Label;

namespace CardScanner;

public partial class ScanNewQRCodeWithNativePage : TinyView
{
    private ScanNewQRCodePageModel _viewModel;
    private CameraView? _nativeCameraReader;
    public ScanNewQRCodeWithNativePage(ScanNewQRCodePageModel scanNewQRPageModel)
    {
        InitializeComponent();

        _viewModel = scanNewQRPageModel;

        BindingContext = _viewModel;
#if ANDROID
        if (OperatingSystem.IsAndroidVersionAtLeast((int)Android.OS.BuildVersionCodes.Tiramisu) && DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
        }
#endif
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        InitializeBarcodeCameraViewsBackAndFront();

#if ANDROID
        if (OperatingSystem.IsAndroidVersionAtLeast((int)Android.OS.BuildVersionCodes.Tiramisu) && DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            InitOrientationIndipendantFromActivity();
        }
#endif
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        _nativeCameraReader.CameraEnabled = false;

        _nativeCameraReader.OnDetectionFinished -= OnScanResult;

#if ANDROID
        if (OperatingSystem.IsAndroidVersionAtLeast((int)Android.OS.BuildVersionCodes.Tiramisu) && DeviceInfo.Idiom == DeviceIdiom.Tablet)
        {
            DeviceDisplay.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }
#endif
    }

    //To destroy the instance of the cameraview component
    private void ContentPage_Unloaded(object sender, EventArgs e)
    {
        if (_nativeCameraReader != null)
        {
            _nativeCameraReader.Handler?.DisconnectHandler();
            cameraContent.Children.Remove(_nativeCameraReader);
            _nativeCameraReader = null;
        }
    }

    void InitializeBarcodeCameraViewsBackAndFront()
    {
        if (_viewModel != null)
        {
            _nativeCameraReader = new CameraView
            {
                BarcodeSymbologies = BarcodeFormats.QRCode
            };
            _nativeCameraReader.CameraFacing = _viewModel.IsBackCameraScanning ? CameraFacing.Back : CameraFacing.Front;

            //fix inverse image on android
            _nativeCameraReader.ForceInverted = true;

            _nativeCameraReader.CameraEnabled = true;

            _nativeCameraReader.OnDetectionFinished += OnScanResult;
            
            if (_nativeCameraReader.Parent == null)
            {
                cameraContent.Children.Add(_nativeCameraReader);
            }
        }
    }

    void OnMainDisplayInfoChanged(object? sender, DisplayInfoChangedEventArgs e)
    {
        var orientation = e.DisplayInfo.Orientation;
        var rotation = e.DisplayInfo.Rotation;

        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var width = displayInfo.Width;
        var height = displayInfo.Height;

        switch (orientation)
        {
            case DisplayOrientation.Portrait:
                cameraContent.Rotation = 0;
                cameraContent.WidthRequest = width;
                cameraContent.HeightRequest = height;
                break;

            case DisplayOrientation.Landscape:
                switch (rotation)
                {
                    case DisplayRotation.Rotation270:
                        cameraContent.Rotation = 90;
                        cameraContent.WidthRequest = width;
                        cameraContent.HeightRequest = height;
                        break;

                    case DisplayRotation.Rotation90:
                        cameraContent.Rotation = -90;
                        cameraContent.WidthRequest = width;
                        cameraContent.HeightRequest = height;
                        break;
                }
                break;
        }
    }

    void InitOrientationIndipendantFromActivity()
    {
        var orientation = DeviceDisplay.Current.MainDisplayInfo.Orientation;
        var rotation = DeviceDisplay.Current.MainDisplayInfo.Rotation;

        var displayInfo = DeviceDisplay.MainDisplayInfo;
        var width = displayInfo.Width;
        var height = displayInfo.Height;

        switch (orientation)
        {
            case DisplayOrientation.Portrait:
                cameraContent.Rotation = 0;
                cameraContent.WidthRequest = width;
                cameraContent.HeightRequest = height;
                break;

            case DisplayOrientation.Landscape:
                switch (rotation)
                {
                    case DisplayRotation.Rotation270:
                        cameraContent.Rotation = 90;
                        cameraContent.WidthRequest = width;
                        cameraContent.HeightRequest = height;
                        break;

                    case DisplayRotation.Rotation90:
                        cameraContent.Rotation = -90;
                        cameraContent.WidthRequest = width;
                        cameraContent.HeightRequest = height;
                        break;
                }
                break;
        }
    }

    //Change Camera Facing
    private void SwitchCamera()
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (_viewModel.IsBackCameraScanning)
            {
                _nativeCameraReader.CameraFacing = CameraFacing.Back;
            }
            else
            {
                _nativeCameraReader.CameraFacing = CameraFacing.Front;
            }
        });
    }

    private void OnScanResult(object sender, OnDetectionFinishedEventArg e)
    {
        var list = e.BarcodeResults.ToList();

        if (list == null)
        {
            return;
        }

        if (e.BarcodeResults.Count() > 0)
        {
            _nativeCameraReader.PauseScanning = true;
            _viewModel.OnScanResult(list[0].RawValue);
        }
    }

    private void SwitchCamera_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.ShowBackCamera = !_viewModel.ShowBackCamera;

        if (_viewModel.ShowBackCamera)
        {
            _viewModel.IsBackCameraScanning = true;
            _viewModel.IsFrontCameraScanning = false;
        }
        else
        {
            _viewModel.IsBackCameraScanning = false;
            _viewModel.IsFrontCameraScanning = true;
        }

        SwitchCamera();

        TurnOffFlashlight();
    }

    void TurnOffFlashlight()
    {
        if (_viewModel.IsFlashLightEnabled)
        {
            _viewModel.IsFlashLightEnabled = !_viewModel.IsFlashLightEnabled;
            _nativeCameraReader.TorchOn = _viewModel.IsFlashLightEnabled;
        }
    }

    private void SwitchFlashlight_Tapped(object sender, TappedEventArgs e)
    {
        if (_viewModel.IsBackCameraScanning)
        {
            _viewModel.IsFlashLightEnabled = !_viewModel.IsFlashLightEnabled;
            _nativeCameraReader.TorchOn = _viewModel.IsFlashLightEnabled;
        }
    }
}
