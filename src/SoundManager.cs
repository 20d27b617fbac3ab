using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds on numbered channels; a clip started on a channel replaces the one
/// there. The clips are named placeholders: per channel it keeps the name of the clip playing and
/// whether it loops, and loads no audio.
/// </summary>
public class SoundManager : MonoBehaviour {
    /// <summary>
    /// A kind of sound, played on its own channel (the value).
    /// </summary>
    public enum SoundSourceType {
        EFFECTS = 2,
    }

    private static SoundManager sInstance;

    private Dictionary<int, string> mPlayingClips = new Dictionary<int, string>();
    private Dictionary<int, bool> mLoopingChannels = new Dictionary<int, bool>();

    /// <summary>
    /// The one in the scene, or a new one on its own object when the scene has none.
    /// </summary>
    public static SoundManager GetInstance() {
        if (sInstance == null) {
            sInstance = FindObjectOfType<SoundManager>();
            if (sInstance == null) {
                sInstance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
        }
        return sInstance;
    }

    public void PlayAudio(int channel, string clip, bool loop = false) {
        this.mPlayingClips[channel] = clip;
        this.mLoopingChannels[channel] = loop;
    }

    public void PlayAudio(SoundSourceType type, string clip) {
        this.PlayAudio((int)type, clip);
    }

    public void StopAudio(int channel) {
        this.mPlayingClips.Remove(channel);
        this.mLoopingChannels.Remove(channel);
    }
}
