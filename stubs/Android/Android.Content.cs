// Stand-in for the Android SDK bindings (Android.Content*): contexts, the configuration with its font
// scale, and the assets, read from the app's files (its base directory or Resources/Raw).
using Android.Content.Res;

namespace Android.Content
{
    public class Context
    {
        private Resources resources;

        public virtual Resources Resources => resources ??= new Resources(new Configuration());

        public virtual AssetManager Assets => new AssetManager();
    }

    public class ContextWrapper : Context
    {
        public Context BaseContext { get; private set; }

        public override Resources Resources => BaseContext?.Resources ?? base.Resources;

        public override AssetManager Assets => BaseContext?.Assets ?? base.Assets;

        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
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
        public AssetFileDescriptor OpenFd(string fileName)
        {
            foreach (var path in new[] { Path.Combine(AppContext.BaseDirectory, fileName), Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", fileName) })
            {
                if (File.Exists(path))
                {
                    return new AssetFileDescriptor(new Java.IO.FileDescriptor(fileName), new FileInfo(path).Length);
                }
            }
            throw new Java.IO.FileNotFoundException(fileName);
        }
    }

    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long length)
        {
            FileDescriptor = fileDescriptor;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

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

    public class FileNotFoundException : Exception
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
