// Stand-in for the Unity engine's services (not the real engine): Debug's console, PlayerPrefs in a
// plain file under the user's home, Resources read from the Resources folder beside the program, and
// Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        internal static string last;
        internal static int repeats;

        // One line each, errors to standard error; a line repeated at once is counted, as a collapsed console does.
        static void Write(string line, bool error)
        {
            if (line == last)
            {
                repeats++;
                return;
            }
            if (repeats > 0) Console.WriteLine($"(repeated {repeats} more times)");
            last = line;
            repeats = 0;
            (error ? Console.Error : Console.Out).WriteLine(line);
        }

        public static void Log(object message) => Write($"{message}", false);
        public static void LogWarning(object message) => Write($"Warning: {message}", false);
        public static void LogError(object message) => Write($"Error: {message}", true);

        public static void LogException(Exception exception) =>
            Write($"{exception.GetType().Name}: {exception.Message} {exception.StackTrace?.Split('\n')[0].Trim()}", true);
    }

    public static class PlayerPrefs
    {
        internal static string path;
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (path != null) return values;
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", Application.productName, "prefs");
                values = File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.Select(p => $"{p.Key}={p.Value}"));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        // A TextAsset from <path>.json, a Sprite from <path>.png; null when absent.
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".json")) asset = new TextAsset(File.ReadAllText(file + ".json"));
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png")) asset = new Sprite();
            if (asset) asset.name = Path.GetFileName(path);
            return (T)asset;
        }
    }

    public static class Application
    {
        // The product name is the game assembly's own setting, as Unity keeps it in the project settings.
        public static string productName =>
            Assembly.Load("Assembly-CSharp").GetCustomAttribute<AssemblyProductAttribute>().Product;

        public static bool isPlaying => Engine.running;

        public static void Quit() => Engine.Quit();
    }
}
