// Stand-in for BepInEx 6 (BepInEx.Core and BepInEx.Unity.Mono): only the members the plug-in calls.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public static class Paths
    {
        /// <summary>BepInEx sets it to BepInEx/plugins; here the host does.</summary>
        public static string PluginPath { get; set; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>Writes each entry to the console, as BepInEx's console listener shows it.</summary>
    public class ManualLogSource
    {
        readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
    }
}

namespace BepInEx.Unity.Mono
{
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new Logging.ManualLogSource(info.Name);
        }

        protected Logging.ManualLogSource Logger { get; }
    }
}
