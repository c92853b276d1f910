// Stand-in for the Android SDK bindings (Android.OS, Android.Util, Android.Runtime): the process ends
// through the host (Process.Killed), and the log goes to the host's error output.
namespace Android.OS
{
    public sealed class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    public static class Process
    {
        /// <summary>Host: the app ended its own process; the host exits.</summary>
        public static event Action Killed;

        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
            {
                Killed?.Invoke();
            }
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Error(string tag, string msg, Exception tr) => Console.Error.WriteLine($"E/{tag}: {msg}{Environment.NewLine}{tr}");
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}
