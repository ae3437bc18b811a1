// Stand-in for Unity's audio types. No sound is played: a source keeps its clip, volume, pitch
// and loop setting, and its play position moves on with the frames while it plays (at its pitch),
// so the game can read the music's position back as it does from Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Loading,
        Loaded
    }

    public class AudioClip : Object
    {
        private int sampleCount;
        private int sampleRate = 44100;
        public AudioDataLoadState loadState = AudioDataLoadState.Loaded;

        /// <summary>
        /// The channels and stream arguments are ignored in this stub, unlike Unity, where the clip
        /// keeps its channel count.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.sampleCount = lengthSamples;
            clip.sampleRate = frequency;
            return clip;
        }

        public int samples
        {
            get { return sampleCount; }
        }

        public int frequency
        {
            get { return sampleRate; }
        }
    }

    public class AudioSource : Behaviour, ITicking
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private bool playing, paused;
        private double position;

        /// <summary>Every clip given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public bool isPlaying
        {
            get { return playing && !paused; }
        }

        public int timeSamples
        {
            get { return (int)position; }
            set { position = value; }
        }

        public float time
        {
            get { return clip == null || clip.frequency == 0 ? 0f : (float)(position / clip.frequency); }
            set { position = clip == null ? 0 : value * clip.frequency; }
        }

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0;
        }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            // No sound is played in this stub, unlike Unity, whose PlayOneShot plays the clip: the
            // clip is only appended to OneShots.
            OneShots.Add(oneShot);
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!isPlaying || clip == null || !enabled)
            {
                return;
            }
            position += deltaTime * pitch * clip.frequency;
            if (position >= clip.samples)
            {
                if (loop && clip.samples > 0)
                {
                    position %= clip.samples;
                }
                else
                {
                    Stop();
                }
            }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
