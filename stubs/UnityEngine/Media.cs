// Stand-in for Unity's camera, lights, renderers, materials, textures, particles, animators and audio: state only, nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in World.Objects)
                {
                    if (!go._destroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        // Perspective: z of the screen point is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            float aspect = (float)Screen.width / Screen.height;
            float halfH = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * screen.z;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3(
                (screen.x / Screen.width * 2 - 1) * halfW,
                (screen.y / Screen.height * 2 - 1) * halfH,
                screen.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Light : Behaviour
    {
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        [NonSerialized] private readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, object> kv in source._props)
            {
                _props[kv.Key] = kv.Value;
            }
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => _props.TryGetValue(name, out object v) ? v as Texture : null;
        public void SetTextureOffset(string name, Vector2 value) => _props[name + "_ST"] = value;
        public Vector2 GetTextureOffset(string name) => _props.TryGetValue(name + "_ST", out object v) ? (Vector2)v : Vector2.zero;
        public void SetVector(string name, Vector4 value) => _props[name] = value;
        public Vector4 GetVector(string name) => _props.TryGetValue(name, out object v) ? (Vector4)v : Vector4.zero;
        public void SetFloat(string name, float value) => _props[name] = value;
        public float GetFloat(string name) => _props.TryGetValue(name, out object v) ? (float)v : 0f;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => _props[name] = value;
        public float GetFloat(string name) => _props.TryGetValue(name, out object v) ? (float)v : 0f;
        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => _props.TryGetValue(name, out object v) ? v as Texture : null;
        public void Clear() => _props.Clear();
    }

    public class Renderer : Component
    {
        private Material _shared;
        private bool _instanced;
        private Dictionary<string, object> _block = new Dictionary<string, object>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _shared;
            set
            {
                _shared = value;
                _instanced = false;
            }
        }

        // Like Unity: the first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    _shared = _shared == null ? new Material() : new Material(_shared) { name = _shared.name + " (Instance)" };
                    _instanced = true;
                }
                return _shared;
            }
            set
            {
                _shared = value;
                _instanced = true;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest._props.Clear();
            foreach (KeyValuePair<string, object> kv in _block)
            {
                dest._props[kv.Key] = kv.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new Dictionary<string, object>(properties._props);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        private float _duration = 5f;
        private float _simulationSpeed = 1f;
        private bool _loop = true;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _playStart;

        public struct MainModule
        {
            private readonly ParticleSystem _ps;

            internal MainModule(ParticleSystem ps)
            {
                _ps = ps;
            }

            public float duration
            {
                get => _ps._duration;
                set => _ps._duration = value;
            }

            public float simulationSpeed
            {
                get => _ps._simulationSpeed;
                set => _ps._simulationSpeed = value;
            }

            public bool loop
            {
                get => _ps._loop;
                set => _ps._loop = value;
            }
        }

        public MainModule main => new MainModule(this);

        public bool isPlaying => _playing && (_loop || Time.time < _playStart + _duration / Math.Max(_simulationSpeed, 1e-4f));

        public void Play()
        {
            _playing = true;
            _playStart = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        // The state last asked for by Play (nothing is animated).
        internal string _state;

        public void Play(string stateName)
        {
            _state = stateName;
        }
    }

    public class Animation : Behaviour
    {
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private double _start;
        [NonSerialized] private double _pausedAt;
        [NonSerialized] private double _oneShotEnd;

        // True from Play until the clip's length has passed after its start (forever when looping).
        public bool isPlaying
        {
            get
            {
                if (_paused)
                {
                    return false;
                }
                double now = Time.time;
                bool main = _playing && clip != null && (loop || now < _start + clip.length);
                return main || now < _oneShotEnd;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void Play(ulong delay) => PlayDelayed(delay / 44100f);

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _paused = false;
            _start = Time.time + delay;
        }

        public void PlayScheduled(double time) => PlayDelayed(0f);

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!_paused)
            {
                _paused = true;
                _pausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _start += Time.time - _pausedAt;
            }
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                _oneShotEnd = Math.Max(_oneShotEnd, Time.time + clip.length);
            }
        }
    }
}
