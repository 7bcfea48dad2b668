using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Plays music on an AudioSource of its own object and sounds on the AudioSource of the given
    /// object. MuteMaster mutes every source it has played on, and later ones too while muted.
    /// </summary>
    public class BaseSoundManager<T> : BaseSingleton<T> where T : BaseMonoBehaviour
    {
        AudioSource music;
        readonly List<AudioSource> sources = new List<AudioSource>();
        bool muted;

        public void PlayMusic(AudioClip clip, float volume, bool loop)
        {
            if (music == null)
                music = Use(gameObject.AddComponent<AudioSource>());
            music.clip = clip;
            music.volume = volume;
            music.loop = loop;
            music.Play();
        }

        // channel: -1 is the default channel, the only one there is.
        public void PlayOneShotSound(GameObject go, AudioClip clip, int channel)
        {
            Use(go.GetComponent<AudioSource>()).PlayOneShot(clip);
        }

        public void PlaySound(GameObject go, AudioClip clip, int channel, bool loop)
        {
            AudioSource source = Use(go.GetComponent<AudioSource>());
            source.clip = clip;
            source.loop = loop;
            source.Play();
        }

        // immediate: no fade either way, since there is no mixer to fade; both apply at once.
        public void MuteMaster(bool mute, bool immediate)
        {
            muted = mute;
            sources.RemoveAll(s => s == null);
            foreach (AudioSource source in sources)
                source.mute = mute;
        }

        AudioSource Use(AudioSource source)
        {
            if (!sources.Contains(source))
                sources.Add(source);
            source.mute = muted;
            return source;
        }
    }
}
