/* Stand-in for the loader (BepInEx): BaseUnityPlugin with its Logger and Config, the BepInPlugin and
   BepInDependency attributes, and Paths.ConfigPath. */
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var meta = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            if (meta == null) throw new InvalidOperationException(GetType().FullName + " has no [BepInPlugin] attribute");
            Logger = new ManualLogSource(meta.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, meta.GUID + ".cfg"), false, meta);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out var v) ? v : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        /// <summary>
        /// Both arguments are dropped in this stub, unlike BepInEx, whose attribute keeps the
        /// dependency GUID and flags so that the chainloader can order and check plug-ins.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
    }
}
