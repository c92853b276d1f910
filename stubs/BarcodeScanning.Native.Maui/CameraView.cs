// Stand-in for BarcodeScanning.Native.Maui: the native camera scanning view. The camera is a device:
// the host hands the decoded text to Detect, and the view raises OnDetectionFinished as the real one
// does when it recognises a code while the camera is on and scanning is not paused.
namespace BarcodeScanning
{
    public enum BarcodeFormats
    {
        QRCode
    }

    public enum CameraFacing
    {
        Back,
        Front
    }

    public class BarcodeResult
    {
        public string RawValue { get; init; }
    }

    public class OnDetectionFinishedEventArg : EventArgs
    {
        public IReadOnlySet<BarcodeResult> BarcodeResults { get; init; }
    }

    public class CameraView : View
    {
        public event EventHandler<OnDetectionFinishedEventArg> OnDetectionFinished;

        public BarcodeFormats BarcodeSymbologies { get; set; }
        public CameraFacing CameraFacing { get; set; }
        public bool ForceInverted { get; set; }
        public bool CameraEnabled { get; set; }
        public bool PauseScanning { get; set; }
        public bool TorchOn { get; set; }

        /// <summary>Host hook: the camera sees a QR code with this text. Ignored while the camera is off or paused.</summary>
        public void Detect(string text)
        {
            if (CameraEnabled && !PauseScanning)
            {
                OnDetectionFinished?.Invoke(this, new OnDetectionFinishedEventArg { BarcodeResults = new HashSet<BarcodeResult> { new() { RawValue = text } } });
            }
        }
    }

    public static class Methods
    {
        public static MauiAppBuilder UseBarcodeScanning(this MauiAppBuilder builder) => builder;
    }
}
