// Stand-in for the Unity engine's time, animation, sound and resources (Time, WaitForSeconds,
// Animator, AudioSource, AudioClip, Sprite, Resources): Unity cannot run here. The AudioSource is
// the speaker: each sound it starts prints one line. Resources reads the Resources folder beside
// the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_dTime;

        public static float timeScale { get; set; } = 1;
        // The frame's time times timeScale.
        public static float deltaTime { get; internal set; }
        public static float time => (float)s_dTime;
    }

    // Waits in scaled time: a time scale of 0 freezes it.
    public sealed class WaitForSeconds
    {
        internal readonly float m_fSeconds;

        public WaitForSeconds(float _fSeconds)              { m_fSeconds = _fSeconds; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> m_dicInteger = new Dictionary<string, int>();

        public float speed { get; set; } = 1;
        // The state last asked for by PlayInFixedTime, kept for the host, which clears it once read.
        public string State { get; set; }

        public void SetInteger(string _strName, int _iValue)    { m_dicInteger[_strName] = _iValue; }
        public int GetInteger(string _strName)                  { m_dicInteger.TryGetValue(_strName, out int iValue); return iValue; }
        public void PlayInFixedTime(string _strState)           { State = _strState; }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name + ", volume " + volume.ToString("0.##") + " (music)");
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine("sound: " + clip.name + " stops");
            }
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip _clip, float _fVolumeScale = 1)
        {
            Console.WriteLine("sound: " + _clip.name + ", volume " + (volume * _fVolumeScale).ToString("0.##"));
        }
    }

    public static class Resources
    {
        // AudioClips from .wav files and Sprites from .png files in Resources/<path>, named by file.
        public static T[] LoadAll<T>(string _strPath) where T : Object, new()
        {
            string strFolder = Path.Combine(AppContext.BaseDirectory, "Resources", _strPath);
            string strExtension = typeof(T) == typeof(AudioClip) ? "*.wav" : "*.png";
            if (!Directory.Exists(strFolder))
            {
                return new T[0];
            }
            string[] files = Directory.GetFiles(strFolder, strExtension);
            Array.Sort(files, StringComparer.Ordinal);
            return Array.ConvertAll(files, file => new T { name = Path.GetFileNameWithoutExtension(file) });
        }
    }
}
