// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): the engine and bank files must exist; nothing
// is heard, and every cue played is recorded for the input script's "shot".
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Audio
{

    internal static class AudioFiles
    {
        // Relative paths (with \ and spaces) are taken from the program's folder.
        public static string Require(string path)
        {
            string found = FileResolver.Find(path);
            if (found == null)
            {
                string full = Path.Combine(AppContext.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
                throw new FileNotFoundException("Could not find file '" + full + "'.", full);
            }
            return found;
        }
    }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile) { AudioFiles.Require(settingsFile); }
        public void Update() { }
        public AudioCategory GetCategory(string name) { return new AudioCategory(name); }
        public void Dispose() { }
    }

    public struct AudioCategory
    {
        internal AudioCategory(string name) : this() { Name = name; }
        public string Name { get; private set; }
        public void SetVolume(float volume) { }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioFiles.Require(nonStreamingWaveBankFilename); }
        public void Dispose() { }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename) { AudioFiles.Require(filename); }
        public void PlayCue(string name) { FrameRecorder.Cue(name); }
        public Cue GetCue(string name) { return new Cue(name); }
        public void Dispose() { }
    }

    public class Cue : IDisposable
    {
        internal Cue(string name) { Name = name; }
        public string Name { get; private set; }
        /// <summary>
        /// IsPlaying is always false here, unlike XNA, where it stays true while the cue plays, so
        /// a loop that waits for a cue to end stops at once.
        /// </summary>
        public bool IsPlaying { get { return false; } }
        public void Play() { FrameRecorder.Cue(Name); }
        public void Dispose() { }
    }
}
