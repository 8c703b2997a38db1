// Stand-in for Unity's audio system in the player loop: the sounding sources move on each frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityStandIn
{
    public static partial class Host
    {
        internal static readonly HashSet<AudioSource> s_Sounding = new HashSet<AudioSource>();
        /// <summary>Every PlayOneShot in the scene, in order: the source, the clip and its volume scale.</summary>
        public static readonly List<(AudioSource source, AudioClip clip, float volumeScale)> OneShots = new List<(AudioSource, AudioClip, float)>();

        static partial void AudioReset() { s_Sounding.Clear(); OneShots.Clear(); }
        static partial void AudioStep()
        {
            foreach (var s in s_Sounding.ToArray())
                if (s == null) s_Sounding.Remove(s); else s.Advance(Time.unscaledDeltaTime);
        }
    }
}
