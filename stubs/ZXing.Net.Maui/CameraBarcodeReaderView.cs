// Stand-in for ZXing.Net.MAUI (ZXing.Net.MAUI.Controls): the camera barcode reader view. The camera is
// a device: the host hands the decoded text to Detect, and the view raises BarcodesDetected as the
// real reader does when it recognises a code while detecting.
namespace ZXing.Net.Maui
{
    public enum BarcodeFormat
    {
        QrCode
    }

    public enum CameraLocation
    {
        Rear,
        Front
    }

    public class BarcodeReaderOptions
    {
        public bool AutoRotate { get; init; }
        public BarcodeFormat Formats { get; init; }
        public bool Multiple { get; init; }
        public bool TryHarder { get; init; }
    }

    public class BarcodeResult
    {
        public string Value { get; init; }
        public BarcodeFormat Format { get; init; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public bool IsDetecting { get; set; }
        public CameraLocation CameraLocation { get; set; }
        public bool IsTorchOn { get; set; }
        public BarcodeReaderOptions Options { get; set; }

        /// <summary>Focusing is the camera's own business; there is no lens here.</summary>
        public void AutoFocus()
        {
        }

        /// <summary>Host hook: the camera sees a QR code with this text. Ignored unless detecting.</summary>
        public void Detect(string text)
        {
            if (IsDetecting)
            {
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs([new BarcodeResult { Value = text, Format = BarcodeFormat.QrCode }]));
            }
        }
    }

    public static class CameraViewExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
