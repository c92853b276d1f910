// Stand-in for the Android SDK bindings (Android.Content*): the context, the configuration with its font
// scale, and the assets, read from the app's files (its base directory).
using Android.Content.Res;

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// Every context gets its own configuration with a font scale of 1 in this stub; on
        /// Android, a context's resources follow the device's font scale setting.
        /// </summary>
        public Resources Resources { get; } = new Resources(new Configuration());

        public AssetManager Assets { get; } = new AssetManager();
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        FullSensor = 10,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Content.Res
{
    public class Configuration
    {
        public Configuration()
        {
            FontScale = 1f;
        }

        public Configuration(Configuration o)
        {
            FontScale = o.FontScale;
        }

        public float FontScale { get; set; }
    }

    public class Resources
    {
        public Resources(Configuration configuration)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; }
    }

    public class AssetManager
    {
        /// <summary>The asset beside the app; a missing one throws FileNotFoundException.</summary>
        public AssetFileDescriptor OpenFd(string fileName) =>
            new AssetFileDescriptor(new Java.IO.FileDescriptor(fileName), new FileInfo(Path.Combine(AppContext.BaseDirectory, fileName)).Length);
    }

    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long length)
        {
            FileDescriptor = fileDescriptor;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        /// <summary>
        /// Fixed at 0 in this stub, because the descriptor stands for a whole file; on Android, an
        /// asset's descriptor gives the asset's offset inside the package file.
        /// </summary>
        public long StartOffset => 0;

        public long Length { get; }
    }
}

namespace Java.IO
{
    public sealed class FileDescriptor
    {
        internal FileDescriptor(string assetName)
        {
            AssetName = assetName;
        }

        internal string AssetName { get; }
    }
}
