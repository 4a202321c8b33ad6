// Replacement of the maker's client framework (_GarvoVoLibs.Db): the logging facade. Writes each
// entry with its level to the standard error stream, so it stays apart from what the screen shows.
// Small working replacement written from its callers; only the called members.
using System;

namespace _GarvoVoLibs
{
    public static class Db
    {
        public static void Log(string message, object context = null)
        {
            Console.Error.WriteLine("[log] " + message);
        }

        public static void LogWarning(string message, object context = null)
        {
            Console.Error.WriteLine("[warning] " + message);
        }

        public static void LogError(string message, object context = null)
        {
            Console.Error.WriteLine("[error] " + message);
        }

        public static void LogException(string message, Exception exception)
        {
            Console.Error.WriteLine("[exception] " + message + Environment.NewLine + exception);
        }
    }
}
