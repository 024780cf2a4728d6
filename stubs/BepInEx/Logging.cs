/* Stand-in for the loader (BepInEx.Logging): ManualLogSource, a named log that prints each line to
   the console as "[Level: Source] text". */
using System;

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel { Error = 2, Warning = 4, Info = 16 }

    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void Log(LogLevel level, object data) => Console.WriteLine("[" + level + ": " + SourceName + "] " + data);
        public void LogError(object data) => Log(LogLevel.Error, data);
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
    }
}
