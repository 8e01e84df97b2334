// The engine stand-in: the built-in components that keep state and draw nothing: Camera,
// SpriteRenderer and Sprite, ParticleSystem (plays for its duration), AudioSource and AudioClip
// (the sound device: plays nothing, but is playing for the clip's length), and the 2D colliders
// (BoxCollider2D, whose world box EngineHost checks for trigger contacts).
using System;
using System.IO;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class ParticleSystem : Component
    {
        // Stand-in only: how long one play lasts, and whether it starts over.
        public float duration = 2f;
        public bool loop;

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

        public void Stop(bool withChildren = true)
        {
            playing = false;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    child.playing = false;
                }
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (playing)
            {
                playedFor += deltaTime;
                if (playedFor >= duration - 1e-4f)
                {
                    playedFor = 0f;
                    playing = loop;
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

        // The length of a PCM wave file from its header; 0 for anything else.
        internal static float WaveLength(string file)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(file)))
                {
                    if (new string(reader.ReadChars(4)) != "RIFF")
                    {
                        return 0f;
                    }
                    reader.ReadInt32();
                    reader.ReadChars(4);
                    int byteRate = 0;
                    while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                    {
                        string chunk = new string(reader.ReadChars(4));
                        int size = reader.ReadInt32();
                        if (chunk == "fmt ")
                        {
                            reader.ReadInt16();
                            reader.ReadInt16();
                            reader.ReadInt32();
                            byteRate = reader.ReadInt32();
                            reader.BaseStream.Seek(size - 12, SeekOrigin.Current);
                        }
                        else if (chunk == "data")
                        {
                            return byteRate > 0 ? (float)size / byteRate : 0f;
                        }
                        else
                        {
                            reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            return 0f;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool mute;
        public bool playOnAwake = true;

        float playingFor = -1f;
        float oneShotLeft;

        // Playing from Play until the clip's end (for ever when looping), or during a one-shot.
        public bool isPlaying => playingFor >= 0f || oneShotLeft > 0f;

        void Awake()
        {
            if (playOnAwake && clip != null)
            {
                Play();
            }
        }

        public void Play()
        {
            playingFor = clip != null ? 0f : -1f;
        }

        public void Stop()
        {
            playingFor = -1f;
        }

        public void PlayOneShot(AudioClip shot)
        {
            if (shot != null)
            {
                oneShotLeft = Math.Max(oneShotLeft, shot.length);
            }
        }

        internal override void Tick(float deltaTime)
        {
            if (playingFor >= 0f)
            {
                playingFor += deltaTime;
                if (clip == null || (!loop && playingFor >= clip.length))
                {
                    playingFor = -1f;
                }
            }
            oneShotLeft = Math.Max(0f, oneShotLeft - deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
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
                transform.TransformPoint(new Vector3(offset.x - w, offset.y - h, 0)),
                transform.TransformPoint(new Vector3(offset.x + w, offset.y - h, 0)),
                transform.TransformPoint(new Vector3(offset.x + w, offset.y + h, 0)),
                transform.TransformPoint(new Vector3(offset.x - w, offset.y + h, 0))
            };
        }
    }
}
