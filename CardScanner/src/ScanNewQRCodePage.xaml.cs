/*
 * Shows a QR scanning page and sends each scanned text to the view model's OnScanResult, by one of
 * two paths chosen by IsDatalogicDevice. One path is a camera barcode reader view placed in
 * zxingContent. The other is a listener on the current MainActivity, whose results arrive as
 * MessengerMessageAsString messages. OnAppearing subscribes the handlers and OnDisappearing
 * unsubscribes them, so the two calls must stay paired. The camera and flashlight taps update the
 * view model flags first and then copy them onto the reader.
 */
using CommunityToolkit.Mvvm.Messaging;
using CardScanner.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using CardScanner.Models.Messages;
using TinyMvvm;
using ZXing.Net.Maui;
using static CardScanner.MainActivity;

namespace CardScanner;

public partial class ScanNewQRCodePage : TinyView
{
    private ScanNewQRCodePageModel _viewModel;
    private ZXing.Net.Maui.Controls.CameraBarcodeReaderView _cameraReader = null;
    private bool _isPageStarted;

    public ScanNewQRCodePage(ScanNewQRCodePageModel scanNewQRPageModel)
    {
        InitializeComponent();
        _viewModel = scanNewQRPageModel;
        BindingContext = _viewModel;
        if (!_viewModel.IsDatalogicDevice)
        {
            InitializeBarcodeCameraViewsBackAndFront();
        }
        // Marks the first appearance so that OnAppearing skips the iOS delay that time only and
        // then clears the flag.
        _isPageStarted = true;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // On iOS, each appearance after the first waits one second before the reader is set up
        // again.
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS && _isPageStarted == false)
        {
            await Task.Delay(1000);
        }
        else
        {
            _isPageStarted = false;
        }
        if (_viewModel.IsDatalogicDevice == false)
        {
            // Keeps an existing reader and re-enables its detection, which OnScanResult turns off.
            // If ContentPage_Unloaded cleared the field, a new reader is built instead.
            InitializeBarcodeCameraViewsBackAndFront();
            if (_cameraReader != null)
            {
                _cameraReader.BarcodesDetected += OnScanResult;
            }            
        }
        else
        {
            InitializeDatalogicSDKListener();
            // The handler is registered with this page as the recipient, which lets OnDisappearing
            // remove it by page and message type.
            WeakReferenceMessenger.Default.Register<MessengerMessageAsString>(this, (sender, message) =>
            {
                OnDatalogicScanResult(message.Value);
            });
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        if (_viewModel.IsDatalogicDevice == false)
        {
            // Removes the same handler that OnAppearing added, so repeated appearances do not
            // stack duplicate subscriptions.
            _cameraReader.BarcodesDetected -= OnScanResult;
        }
        else
        {
            RemoveDatalogicSDKListener();
            WeakReferenceMessenger.Default.Unregister<MessengerMessageAsString>(this);
        }
    }

    private void ContentPage_Unloaded(object sender, EventArgs e)
    {
        if (_cameraReader != null)
        {
            // The native camera handler is released when the page unloads. Taking the reader out
            // of the layout and clearing the field makes the next appearance build a fresh one.
            _cameraReader.Handler?.DisconnectHandler();
            zxingContent.Children.Remove(_cameraReader);
            _cameraReader = null;
        }
    }

    private void InitializeDatalogicSDKListener()
    {
        var mainActivity = (MainActivity)Platform.CurrentActivity!;
        mainActivity.AddQRCodeListener();
    }

    private void RemoveDatalogicSDKListener()
    {
        var mainActivity = (MainActivity)Platform.CurrentActivity!;
        mainActivity.RemoveQRCodeListener();
    }

    private void InitializeBarcodeCameraViewsBackAndFront()
    {
        if (_viewModel != null)
        {
            if (_cameraReader == null)
            {
                // The initial camera side comes from IsBackCameraScanning. Afterwards SwitchCamera
                // keeps it in step with that flag.
                _cameraReader = new ZXing.Net.Maui.Controls.CameraBarcodeReaderView
                {
                    IsDetecting = true,
                    IsVisible = true,
                    CameraLocation = _viewModel.IsBackCameraScanning ? CameraLocation.Rear : CameraLocation.Front,
                };

                _cameraReader.AutoFocus();
                _cameraReader.Options = new BarcodeReaderOptions
                {
                    AutoRotate = true,
                    Formats = BarcodeFormat.QrCode,
                    Multiple = false,
                    TryHarder = true
                };
            }
            else
            {
                _cameraReader.IsDetecting = true;
            }
            // This check stops the reader from being added twice when both the constructor and
            // OnAppearing call this method.
            if (_cameraReader.Parent == null)
            {
                zxingContent.Children.Add(_cameraReader);
            }
        }
    }

    private void SwitchCamera()
    {
        // The camera change is queued on the main thread, because the tap handler calls it next to
        // other UI updates.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (_viewModel.IsBackCameraScanning)
            {
                _cameraReader.CameraLocation = CameraLocation.Rear;
            }
            else
            {
                _cameraReader.CameraLocation = CameraLocation.Front;
            }
        });
    }

    private void OnScanResult(object? sender, BarcodeDetectionEventArgs e)
    {
        // Detection stops at the first callback, even when the result is rejected below. Scanning
        // resumes only when OnAppearing enables it again.
        _cameraReader.IsDetecting = false;
        var result = e.Results[0];
        if (result == null)
        {
            return;
        }
        if (result.Format != ZXing.Net.Maui.BarcodeFormat.QrCode)
        {
            return;
        }
        _viewModel.OnScanResult(result.Value);
    }

    #region Datalogic Scanner SDK Code - SERVICE SIDE
    public void OnDatalogicScanResult(string qrCode)
    {
        if(_viewModel == null)
        {
            return;
        }
        string parsedQRCode = qrCode;
        // If the text contains the marker, everything before it is dropped and the rest is
        // trimmed. For example, "ab erg|42 " becomes "erg|42". Text without the marker is passed
        // on unchanged and untrimmed.
        var erg = "erg|";
        int ergStartIndex = qrCode.IndexOf(erg);
        if (ergStartIndex != -1)
        {
            parsedQRCode = qrCode.Substring(ergStartIndex).Trim();
        }
        _viewModel.OnScanResult(parsedQRCode);
    }
    #endregion

    private void SwitchCamera_Tapped(object sender, TappedEventArgs e)
    {
        // The toggle sets the back and front flags as opposites. SwitchCamera then reads
        // IsBackCameraScanning to choose the camera side.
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
        // Called after the camera change, so the torch is turned off whenever the camera side
        // changes.
        TurnOffFlashlight();
    }

    private void TurnOffFlashlight()
    {
        if (_viewModel.IsFlashLightEnabled)
        {
            _viewModel.IsFlashLightEnabled = !_viewModel.IsFlashLightEnabled;
            _cameraReader.IsTorchOn = _viewModel.IsFlashLightEnabled;
        }
    }

    private void SwitchFlashlight_Tapped(object sender, TappedEventArgs e)
    {
        // The torch is toggled only while the back camera is in use. The flag is flipped first and
        // then copied to the reader so the two stay in step.
        if (_viewModel.IsBackCameraScanning)
        {
            _viewModel.IsFlashLightEnabled = !_viewModel.IsFlashLightEnabled;
            _cameraReader.IsTorchOn = _viewModel.IsFlashLightEnabled;
        }
    }
}
