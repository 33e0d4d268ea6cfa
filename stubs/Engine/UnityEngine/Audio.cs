// Stand-in for the Unity engine (UnityEngine.AudioSource, UnityEngine.AudioClip, UnityEngine.AudioListener), written from the project's callers.
using System;

namespace UnityEngine
{
    // Nothing is heard. A source plays in unscaled time (Time.unscaledTime): it is playing from Play
    // (or PlayDelayed) until its clip's length has passed, or for ever while loop is set, or until
    // Stop; a one-shot keeps it playing until that clip's length has passed.
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private float m_Volume = 1f;
        [SerializeField]
        private bool m_Loop;
        [SerializeField]
        private bool m_PlayOnAwake = true;

        private bool m_Playing;
        private float m_StartTime;          // when the clip's time 0 is (later than now while delayed)
        private float m_OneShotEnd;         // when the last one-shot ends
        private bool m_Paused;
        private float m_PausedAt;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (m_Paused)
                {
                    return false;
                }
                float now = Now;
                return ClipPlaying(now) || now < m_OneShotEnd;
            }
        }

        // Seconds into the clip; 0 when nothing is playing.
        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null)
                {
                    return 0f;
                }
                float elapsed = (m_Paused ? m_PausedAt : Now) - m_StartTime;
                if (elapsed <= 0f)
                {
                    return 0f;
                }
                float length = m_Clip.length;
                if (m_Loop && length > 0f)
                {
                    return elapsed % length;
                }
                return elapsed < length ? elapsed : length;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            m_Paused = false;
            m_Playing = m_Clip != null;
            m_StartTime = Now + delay;
        }

        /// <summary>
        /// The volumeScale argument is ignored in this stub, which only tracks how long the
        /// one-shot lasts; in Unity it multiplies the source's volume for that one-shot.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            float end = Now + clip.length;
            if (end > m_OneShotEnd)
            {
                m_OneShotEnd = end;
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = 0f;
        }

        public void Pause()
        {
            if (m_Paused)
            {
                return;
            }
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void UnPause()
        {
            if (!m_Paused)
            {
                return;
            }
            float pausedFor = Now - m_PausedAt;
            m_StartTime += pausedFor;
            if (m_OneShotEnd > m_PausedAt)
            {
                m_OneShotEnd += pausedFor;
            }
            m_Paused = false;
        }

        private bool ClipPlaying(float now)
        {
            if (!m_Playing || m_Clip == null)
            {
                return false;
            }
            return m_Loop || now - m_StartTime < m_Clip.length;
        }

        private static float Now
        {
            get { return Time.unscaledTime; }
        }
    }

    // A blank placeholder clip: silent, of a given length.
    public sealed class AudioClip : Object
    {
        internal const float DefaultLength = 1f;

        internal float m_Length = DefaultLength;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }

        // A clip as long as the sound in the file (WAV or Ogg Vorbis); DefaultLength for other data.
        internal static AudioClip FromData(byte[] data)
        {
            float seconds;
            if (!TryWavLength(data, out seconds) && !TryOggLength(data, out seconds))
            {
                // Data that is neither WAV nor Ogg Vorbis, such as an MP3, gets a fixed length of
                // one second in this stub, whereas a Unity clip's length is the real duration of
                // its sound.
                seconds = DefaultLength;
            }
            AudioClip clip = new AudioClip();
            clip.m_Length = seconds;
            return clip;
        }

        private static bool TryWavLength(byte[] d, out float seconds)
        {
            seconds = 0f;
            if (d == null || d.Length < 12 || !Tag(d, 0, "RIFF") || !Tag(d, 8, "WAVE"))
            {
                return false;
            }
            int bytesPerSecond = 0;
            int pos = 12;
            while (pos + 8 <= d.Length)
            {
                int size = BitConverter.ToInt32(d, pos + 4);
                if (Tag(d, pos, "fmt ") && pos + 16 <= d.Length)
                {
                    bytesPerSecond = BitConverter.ToInt32(d, pos + 16);
                }
                else if (Tag(d, pos, "data") && bytesPerSecond > 0)
                {
                    seconds = (float)Math.Min(size, d.Length - pos - 8) / bytesPerSecond;
                    return true;
                }
                if (size < 0)
                {
                    return false;
                }
                pos += 8 + size + (size & 1);
            }
            return false;
        }

        // The last page's granule position (samples) over the sample rate of the identification header.
        private static bool TryOggLength(byte[] d, out float seconds)
        {
            seconds = 0f;
            if (d == null || d.Length < 28 + 16 || !Tag(d, 0, "OggS"))
            {
                return false;
            }
            int segments = d[26];
            int packet = 27 + segments;
            if (packet + 16 > d.Length || d[packet] != 1 || !Tag(d, packet + 1, "vorbis"))
            {
                return false;
            }
            int rate = BitConverter.ToInt32(d, packet + 12);
            for (int pos = d.Length - 14; pos >= 0; pos--)
            {
                if (Tag(d, pos, "OggS"))
                {
                    long granule = BitConverter.ToInt64(d, pos + 6);
                    if (rate <= 0 || granule < 0)
                    {
                        return false;
                    }
                    seconds = (float)((double)granule / rate);
                    return true;
                }
            }
            return false;
        }

        private static bool Tag(byte[] d, int offset, string tag)
        {
            if (offset + tag.Length > d.Length)
            {
                return false;
            }
            for (int i = 0; i < tag.Length; i++)
            {
                if (d[offset + i] != tag[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
