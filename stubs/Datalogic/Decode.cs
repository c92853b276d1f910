// Stand-in for the Datalogic scanner SDK (the device's built-in scanner): a BarcodeManager delivers
// the reads of the hardware trigger to its listeners; the host presses the trigger with PressTrigger.
using Com.Datalogic.Device;

namespace Com.Datalogic.Decode
{
    public interface IDecodeResult
    {
        string Text { get; }
    }

    public interface IReadListener
    {
        void OnRead(IDecodeResult decodeResult);
    }

    public class DecodeException : Exception
    {
        public DecodeException(string message) : base(message) { }
    }

    public class BarcodeManager
    {
        private static readonly List<WeakReference<BarcodeManager>> managers = new List<WeakReference<BarcodeManager>>();
        private readonly List<IReadListener> listeners = new List<IReadListener>();

        /// <summary>The stored QR code setting of the scanner.</summary>
        internal bool QrCodeEnabled = true;

        public BarcodeManager()
        {
            lock (managers)
            {
                managers.Add(new WeakReference<BarcodeManager>(this));
            }
        }

        public int AddReadListener(IReadListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
            return 0;
        }

        public int RemoveReadListener(IReadListener listener)
        {
            lock (listeners)
            {
                return listeners.Remove(listener) ? 0 : ErrorManager.Fail(new DecodeException("The listener is not registered"));
            }
        }

        /// <summary>Host: the trigger is pressed over a QR code with this text.</summary>
        public static void PressTrigger(string text)
        {
            List<BarcodeManager> live;
            lock (managers)
            {
                managers.RemoveAll(m => !m.TryGetTarget(out _));
                live = managers.Select(m => m.TryGetTarget(out var manager) ? manager : null).Where(m => m is { QrCodeEnabled: true }).ToList();
            }
            var result = new DecodeResult(text);
            foreach (var manager in live)
            {
                IReadListener[] current;
                lock (manager.listeners)
                {
                    current = manager.listeners.ToArray();
                }
                foreach (var listener in current)
                {
                    listener.OnRead(result);
                }
            }
        }

        private sealed class DecodeResult : IDecodeResult
        {
            public DecodeResult(string text) => Text = text;

            public string Text { get; }
        }
    }
}

namespace Com.Datalogic.Decode.Configuration
{
    public enum CharacterSetMode
    {
        Utf8,
    }

    public sealed class Property<T>
    {
        public T Value { get; private set; }

        internal Property(T value) => Value = value;

        public void Set(T value) => Value = value;
    }

    public sealed class QrCode
    {
        /// <summary>
        /// Fixed at true in this stub whatever the device; in the Datalogic SDK, it tells whether
        /// the scanner supports the symbology.
        /// </summary>
        public bool IsSupported => true;

        public Property<bool> Enable { get; } = new Property<bool>(true);

        public Property<CharacterSetMode> CharacterSetMode { get; } = new Property<CharacterSetMode>(Configuration.CharacterSetMode.Utf8);
    }

    public sealed class ScannerProperties
    {
        public QrCode QrCode { get; } = new QrCode();

        /// <summary>The scanner's stored settings, to be changed and stored again.</summary>
        public static ScannerProperties Edit(BarcodeManager manager)
        {
            var properties = new ScannerProperties();
            // Only the QR enable flag is loaded from the manager in this stub, so the character
            // set mode always starts at its default rather than the stored value.
            properties.QrCode.Enable.Set(manager.QrCodeEnabled);
            return properties;
        }

        /// <summary>
        /// The save argument is ignored in this stub, and only the enable flag is written back; in
        /// the Datalogic SDK, save chooses whether the settings are kept persistently.
        /// </summary>
        public int Store(BarcodeManager manager, bool save)
        {
            manager.QrCodeEnabled = QrCode.Enable.Value;
            return 0;
        }
    }
}

namespace Com.Datalogic.Device
{
    public static class ErrorManager
    {
        private static bool exceptionsEnabled;

        public static void EnableExceptions(bool enable) => exceptionsEnabled = enable;

        /// <summary>An SDK error: thrown when exceptions are enabled, else its error code is returned.</summary>
        internal static int Fail(Exception error) => exceptionsEnabled ? throw error : -1;
    }
}
