// Stand-in for the Android SDK bindings (Android.Media.MediaPlayer): a started player reports the
// asset it plays to the host through MediaPlayer.Played.
using Java.IO;

namespace Android.Media
{
    public class MediaPlayer
    {
        private FileDescriptor source;

        /// <summary>Host: the name of the asset being played.</summary>
        public static event Action<string> Played;

        public event EventHandler Prepared;

        public Task SetDataSourceAsync(FileDescriptor fd, long offset, long length)
        {
            source = fd;
            return Task.CompletedTask;
        }

        public void Prepare() => Prepared?.Invoke(this, EventArgs.Empty);

        public void Start() => Played?.Invoke(source.AssetName);
    }
}
