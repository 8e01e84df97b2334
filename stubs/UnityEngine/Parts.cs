// The engine stand-in: the built-in components that keep state and draw nothing: Camera,
// SpriteRenderer, ParticleSystem (plays for its duration), AudioSource and AudioClip
// (the sound device: plays nothing, but is playing for the clip's length), and the 2D colliders
// (BoxCollider2D, whose world box EngineHost checks for trigger contacts).
using System;
using System.IO;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class ParticleSystem : Component
    {
        // Stand-in only: how long one play lasts.
        const float Duration = 2f;

        float playedFor;
        bool playing;

        public bool isPlaying => playing;

        public void Play(bool withChildren = true)
        {
            if (!playing)
            {
                playing = true;
                playedFor = 0f;
            }
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    if (child != this)
                    {
                        child.Play(false);
                    }
                }
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (playing)
            {
                playedFor += deltaTime;
                if (playedFor >= Duration - 1e-4f)
                {
                    playing = false;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        readonly float seconds;

        internal AudioClip(string name, float length)
        {
            this.name = name;
            seconds = length;
        }

        public float length => seconds;

        // The length of a PCM wave file from its canonical 44-byte header (the "fmt " chunk, then
        // "data"), as the game's sounds have.
        internal static float WaveLength(string file)
        {
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                reader.BaseStream.Seek(28, SeekOrigin.Begin);
                int byteRate = reader.ReadInt32();
                reader.BaseStream.Seek(40, SeekOrigin.Begin);
                return (float)reader.ReadInt32() / byteRate;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        // The game's sources get their clip only after Awake, so none plays on awake.
        public bool playOnAwake = true;

        float playingFor = -1f;
        float oneShotLeft;

        // Playing from Play until the clip's end (for ever when looping), or during a one-shot.
        public bool isPlaying => playingFor >= 0f || oneShotLeft > 0f;

        // The game plays only once a clip is set.
        public void Play()
        {
            playingFor = 0f;
        }

        public void Stop()
        {
            playingFor = -1f;
        }

        public void PlayOneShot(AudioClip shot)
        {
            oneShotLeft = Math.Max(oneShotLeft, shot.length);
        }

        internal override void Tick(float deltaTime)
        {
            if (playingFor >= 0f)
            {
                playingFor += deltaTime;
                if (!loop && playingFor >= clip.length)
                {
                    playingFor = -1f;
                }
            }
            oneShotLeft = Math.Max(0f, oneShotLeft - deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // The box's corners in the world, in order round the box.
        internal Vector2[] WorldCorners()
        {
            float w = size.x / 2;
            float h = size.y / 2;
            return new Vector2[]
            {
                transform.TransformPoint(new Vector3(-w, -h, 0)),
                transform.TransformPoint(new Vector3(w, -h, 0)),
                transform.TransformPoint(new Vector3(w, h, 0)),
                transform.TransformPoint(new Vector3(-w, h, 0))
            };
        }
    }
}
