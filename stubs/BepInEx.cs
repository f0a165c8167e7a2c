// Stand-ins for the BepInEx plug-in loader and R2API, which can't be had here: only the members
// that the plug-in and the other stand-ins call.
using System;
using System.Collections.Generic;

namespace BepInEx
{
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }

    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string guid, DependencyFlags flags) { }
    }
}

namespace R2API
{
    public static class LanguageAPI
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static void Add(string key, string value) => strings[key] = value;
    }
}

namespace R2API.Utils
{
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules) { }
    }
}
