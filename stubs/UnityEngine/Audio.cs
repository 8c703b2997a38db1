// Stand-in for Unity's AudioSource, AudioClip, AudioRolloffMode and AudioMixerGroup: playback state
// only (play, pause, stop, time advancing with the frames, one-shots recorded), no audio output.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear = 1 }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>Seconds: samples per channel over the sample rate.</summary>
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels must be greater than zero.");
            if (frequency <= 0) throw new ArgumentException("Frequency must be greater than zero.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        // The clip's voice (playing or paused, and where), and the seconds left of each one-shot.
        [NonSerialized] bool m_ClipOn, m_Paused;
        [NonSerialized] float m_Time;
        [NonSerialized] readonly List<float> m_OneShots = new List<float>();

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake;
        float m_Volume = 1f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        /// <summary>True while the clip or a one-shot sounds (not while paused) on an active, enabled source.</summary>
        public bool isPlaying => !m_Paused && (m_ClipOn || m_OneShots.Count > 0) && isActiveAndEnabled;
        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get => clip != null ? m_Time : 0f;
            set => m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f;
        }

        /// <summary>Plays the clip from the set time; a paused source resumes, a playing one starts over.</summary>
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            if (m_ClipOn && !m_Paused) m_Time = 0f;
            m_ClipOn = true; m_Paused = false;
            Host.s_Sounding.Add(this);
        }
        public void Stop() { m_ClipOn = m_Paused = false; m_Time = 0f; m_OneShots.Clear(); Host.s_Sounding.Remove(this); }
        public void Pause() { if (isPlaying) m_Paused = true; }
        /// <summary>Resumes a paused source; a stopped one stays silent.</summary>
        public void UnPause() => m_Paused = false;

        /// <summary>Plays the clip once over whatever sounds; the host records it in Host.OneShots.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) return;
            Host.OneShots.Add((this, clip, volumeScale));
            m_OneShots.Add(clip.length);
            Host.s_Sounding.Add(this);
        }

        /// <summary>One frame of playback: positions move on with real time; an ended clip stops.</summary>
        internal void Advance(float dt)
        {
            if (!isActiveAndEnabled) { Stop(); return; }
            if (m_Paused) return;
            for (int i = m_OneShots.Count - 1; i >= 0; i--) if ((m_OneShots[i] -= dt) <= 0f) m_OneShots.RemoveAt(i);
            if (m_ClipOn)
            {
                m_Time += dt;
                if (loop) m_Time = clip != null ? m_Time % clip.length : 0f;
                else if (clip == null || m_Time >= clip.length) { m_ClipOn = false; m_Time = 0f; }
            }
            if (!m_ClipOn && m_OneShots.Count == 0) Host.s_Sounding.Remove(this);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { internal AudioMixerGroup() { } }
}
