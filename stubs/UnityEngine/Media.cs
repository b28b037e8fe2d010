// A plain stand-in for the Unity engine's audio, video and rendering, written from what the game's scripts call; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    /// Keeps the mesh last drawn.
    public class CanvasRenderer : Component
    {
        public Mesh mesh;

        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    /// Plays silently: its time runs on while it plays, up to its clip's length.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = true;
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            var length = clip ? clip.length : 0f;
            if (time < length)
            {
                return;
            }
            isPlaying = loop && length > 0f;
            time = isPlaying ? time - length : 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        None, AudioSource, Direct
    }

    public class VideoClip : Object
    {
        public double length;
    }

    /// Plays silently: Prepare completes at once, and its time runs on while it plays, up to its clip's length.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public VideoClip clip;
        public bool isLooping;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public double time;
        private AudioSource _targetAudioSource;

        public bool isPlaying { get; private set; }
        public double length => clip ? clip.length : 0.0;

        /// The volume of each audio track in Direct output.
        public Dictionary<ushort, float> directAudioVolumes { get; } = new();

        public void Prepare() => prepareCompleted?.Invoke(this);
        public void Play() => isPlaying = true;
        public AudioSource GetTargetAudioSource(ushort trackIndex) => _targetAudioSource;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => _targetAudioSource = source;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => directAudioVolumes[trackIndex] = volume;
        public float GetDirectAudioVolume(ushort trackIndex) => directAudioVolumes.GetValueOrDefault(trackIndex, 1f);

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            time += Time.deltaTime;
            if (time < length)
            {
                return;
            }
            isPlaying = isLooping && length > 0.0;
            time = isPlaying ? time - length : 0.0;
        }
    }
}
