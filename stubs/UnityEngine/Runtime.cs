// A stand-in for the Unity engine: logging, input, time, the application's paths, device
// support, resources, asset bundles, the animator and the attributes that scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Runs the engine's services on plain .NET. Logs go to the console, keys and device support
    /// come from the host, and resources and bundles are read from files on disk.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode { A = 97, D = 100, S = 115, W = 119 }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return PlayerLoop.keys.Contains(key); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }

        // The host may point these elsewhere.
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class SystemInfo
    {
        // The host may say that the device lacks instancing or some formats.
        public static bool supportsInstancing = true;
        public static readonly HashSet<RenderTextureFormat> unsupportedFormats = new HashSet<RenderTextureFormat>();

        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return !unsupportedFormats.Contains(format); }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }

        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        // Reads Resources/<path>.* under the program's folder.
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            // Any T other than TextAsset gives null here, unlike Unity, which loads other asset
            // types too. When several files match, the first one listed is read.
            return files.Length > 0 ? new TextAsset(File.ReadAllBytes(files[0])) as T : null;
        }
    }

    // A bundle here is a zip file whose entries are its assets, by name.
    public class AssetBundle : Object
    {
        ZipArchive m_Zip;

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { m_Zip = ZipFile.OpenRead(path) } : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry entry = m_Zip.GetEntry(name);
            if (entry == null)
                return null;
            using (Stream s = entry.Open())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return new TextAsset(ms.ToArray()) as T;
            }
        }

        /// <summary>
        /// The argument is ignored, and only the zip is closed.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Zip.Dispose(); }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public bool IsName(string name) { return name == m_Name; }
    }

    public class Animator : Behaviour
    {
        string m_State;

        public void Play(string stateName) { m_State = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State };
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
