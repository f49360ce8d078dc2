// Stand-in for the Unity engine's view of the device (Application, SystemLanguage,
// NetworkReachability, SystemInfo) and for its Social API. The Social API's service is a sign-in
// and leaderboard stand-in: signing in succeeds, and a report keeps the best score per board and
// prints it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage { English, Korean }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // Korean when the machine's language is Korean, else English.
        public static SystemLanguage systemLanguage { get; set; } =
            "ko" == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName ? SystemLanguage.Korean : SystemLanguage.English;
        // Reachable unless the host or a test says otherwise.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The game's save folder on this machine; a test may point it elsewhere.
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public sealed class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> _callback)
        {
            authenticated = true;
            _callback(true);
        }
    }

    public static class Social
    {
        private static readonly Dictionary<string, long> s_dicBest = new Dictionary<string, long>();

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long _lScore, string _strBoard, Action<bool> _callback)
        {
            s_dicBest.TryGetValue(_strBoard, out long lBest);
            s_dicBest[_strBoard] = Math.Max(lBest, _lScore);
            Console.WriteLine("leaderboard " + _strBoard + ": score " + _lScore + ", best " + s_dicBest[_strBoard]);
            _callback(true);
        }
    }
}
