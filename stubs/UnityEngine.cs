// Stand-in for the Unity engine and its Addressables package, which run only inside Unity: not a rebuild,
// just the members this package calls, with plain defaults that can be set, so its code runs here.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer
    }

    public static class Application
    {
        public static string productName = "marketing-core";
        public static string companyName = "obdaza";
        public static string identifier = "com.obdaza.marketing-core";
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// A settable field here; in Unity persistentDataPath is a read-only property.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", companyName, productName);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

namespace UnityEngine.Device
{
    public static class Application
    {
        public static string buildGUID = "0123456789abcdef0123456789abcdef";
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static string RuntimePath = "Library/com.unity.addressables/aa/Linux";
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
    }

    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string internalId)
        {
            InternalId = internalId;
        }

        public string InternalId { get; }
    }
}
