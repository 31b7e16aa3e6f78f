// Stand-in for ClockStone's Audio Toolkit (the global AudioController): no sound is made, but the
// state a player would hear is kept for the host to read: the sounds playing (Play adds an audio
// ID, Stop removes it; a one-shot stays "playing" until it is stopped), the global and
// per-category volumes, and whether everything is paused.
using System;
using System.Collections.Generic;

public static class AudioController
{
    static readonly HashSet<string> playing = new HashSet<string>();
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();
    static float globalVolume = 1f;

    /// <summary>The audio IDs playing now.</summary>
    public static IReadOnlyCollection<string> Playing { get { return playing; } }
    /// <summary>The volumes set per category; a category not set plays at 1.</summary>
    /// <summary>PauseAll was called and UnpauseAll not since.</summary>
    public static bool IsPaused { get; private set; }

    public static void Play(string audioID)
    {
        if (string.IsNullOrEmpty(audioID)) return;
        playing.Add(audioID);
    }

    public static bool Stop(string audioID) { return Stop(audioID, 0f); }
    public static bool Stop(string audioID, float fadeOutLength) { return audioID != null && playing.Remove(audioID); }
    public static void StopAll() { StopAll(0f); }
    public static void StopAll(float fadeOutLength) { playing.Clear(); }

    public static bool IsPlaying(string audioID) { return audioID != null && playing.Contains(audioID); }

    public static void PauseAll() { PauseAll(0f); }
    public static void PauseAll(float fadeOutLength) { IsPaused = true; }
    public static void UnpauseAll() { UnpauseAll(0f); }
    public static void UnpauseAll(float fadeInLength) { IsPaused = false; }

    public static void SetGlobalVolume(float volume) { globalVolume = Math.Max(0f, volume); }
    public static float GetGlobalVolume() { return globalVolume; }

    public static void SetCategoryVolume(string name, float volume)
    {
        if (name == null) return;
        categoryVolumes[name] = Math.Max(0f, volume);
    }

}
