using UnityEngine;

namespace PriroMex
{
    /// <summary>
    /// Plays the sound effects and the looping music from clips in Resources. Set up as an
    /// Essential before Device, whose Awake calls SyncSound and SyncMusic.
    /// </summary>
    public sealed class Audio : Essential<Audio>
    {
        private AudioSource effects;
        private AudioSource music;
        private AudioClip buttonClip;
        private AudioClip winClip;
        private AudioClip startClip;

        protected override void Awake()
        {
            base.Awake();
            effects = gameObject.AddComponent<AudioSource>();
            effects.playOnAwake = false;
            effects.loop = false;

            // The music waits for SyncMusic, which starts it only while music is switched on.
            music = gameObject.AddComponent<AudioSource>();
            music.playOnAwake = false;
            music.loop = true;
            music.clip = Resources.Load<AudioClip>("music");

            buttonClip = Resources.Load<AudioClip>("button");
            winClip = Resources.Load<AudioClip>("win");
            startClip = Resources.Load<AudioClip>("start");
        }

        public void PlayButton()
        {
            PlayEffect(buttonClip);
        }

        public void PlayWinSound()
        {
            PlayEffect(winClip);
        }

        public void PlayStartSound()
        {
            PlayEffect(startClip);
        }

        /// <summary>
        /// Nothing is played while sound is off or when the clip is missing.
        /// </summary>
        private void PlayEffect(AudioClip clip)
        {
            if (clip != null && Device.IsSoundOn())
            {
                effects.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Mutes the effects while sound is off, silencing one that is still playing.
        /// </summary>
        public void SyncSound()
        {
            effects.mute = !Device.IsSoundOn();
        }

        /// <summary>
        /// Starts the music while music is on and stops it while it is off.
        /// </summary>
        public void SyncMusic()
        {
            if (Device.IsMusicOn())
            {
                if (!music.isPlaying && music.clip != null)
                {
                    music.Play();
                }
            }
            else if (music.isPlaying)
            {
                music.Stop();
            }
        }
    }
}
