// Stand-in of the game engine's services, not the engine: time, input, saved preferences, assets,
// scene loading and the device's vibration, as the game's scripts and the start call them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Host.c_Step; } }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Input
    {
        internal static bool s_Tap;

        /// <summary>True during the frame of a tap that the host sends.</summary>
        public static bool GetMouseButtonDown(int _Button) { return _Button == 0 && s_Tap; }
    }

    public static class Handheld
    {
        public static int vibrateCount;

        public static void Vibrate()
        {
            vibrateCount++;
            Console.WriteLine("[Handheld] vibrate");
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditModeAttribute : Attribute
    {
    }

    /// <summary>Kept in a plain text file, a "key\tvalue" line each, written on each Set.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_Path;

        public static void Load(string _Path)
        {
            s_Path = _Path;
            s_Values.Clear();
            if(!File.Exists(_Path)) return;
            foreach(string line in File.ReadAllLines(_Path))
            {
                string[] pair = line.Split('\t', 2);
                if(pair.Length == 2) s_Values[pair[0]] = pair[1];
            }
        }

        public static bool HasKey(string _Key) { return s_Values.ContainsKey(_Key); }
        public static int GetInt(string _Key) { return HasKey(_Key) ? int.Parse(s_Values[_Key], CultureInfo.InvariantCulture) : 0; }
        public static float GetFloat(string _Key) { return HasKey(_Key) ? float.Parse(s_Values[_Key], CultureInfo.InvariantCulture) : 0; }
        public static string GetString(string _Key) { return HasKey(_Key) ? s_Values[_Key] : string.Empty; }
        public static void SetInt(string _Key, int _Value) { Set(_Key, _Value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string _Key, float _Value) { Set(_Key, _Value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string _Key, string _Value) { Set(_Key, _Value); }

        static void Set(string _Key, string _Value)
        {
            s_Values[_Key] = _Value;
            File.WriteAllLines(s_Path, s_Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object[]> s_Assets = new Dictionary<string, Object[]>();

        /// <summary>The host's asset list: registered objects are assets, out of the scene.</summary>
        public static void Register(string _Path, params Object[] _Assets)
        {
            foreach(GameObject go in _Assets.OfType<GameObject>()) Host.RemoveFromScene(go);
            s_Assets[_Path] = _Assets;
        }

        public static T[] LoadAll<T>(string _Path) where T : Object
        {
            return s_Assets[_Path].OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string _Name) { Host.s_PendingScene = _Name; }
    }
}
