// Stand-in for Android.Util.Log: the app's log lines go to the host's debug output, as logcat would
// take them ("I/tag: message").
namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg) => Write('I', tag, msg);

        public static int Verbose(string tag, string msg) => Write('V', tag, msg);

        static int Write(char priority, string tag, string msg)
        {
            var line = $"{priority}/{tag}: {msg}";
            System.Diagnostics.Debug.WriteLine(line);
            return line.Length;
        }
    }
}
