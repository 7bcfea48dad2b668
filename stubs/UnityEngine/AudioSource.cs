// Stand-in for UnityEngine.AudioSource: keeps its settings and the last clip played; nothing is heard.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing;
        float playTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        // The last clip given to Play or PlayOneShot, for tests.
        public AudioClip lastPlayed;

        // Playing from Play until Stop, or until the clip's length has passed (unscaled) unless looping.
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - playTime < clip.length);

        void Awake()
        {
            if (playOnAwake && clip != null) Play();
        }

        public void Play()
        {
            playing = true;
            playTime = Time.unscaledTime;
            lastPlayed = clip;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { lastPlayed = clip; }
    }
}
