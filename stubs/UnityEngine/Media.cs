// Stand-in for Unity's camera, lights, renderers, materials, textures, particles, animators and audio: nothing is drawn, animated or heard.
using System;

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
            // The viewport is always the whole screen and the projection always perspective,
            // whereas Unity maps through the camera's own pixel rect and also handles orthographic
            // cameras.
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
    }

    public class RenderTexture : Texture
    {
    }

    // Nothing is drawn: materials and property blocks take their values and keep none.
    public class Material : Object
    {
        public void SetTexture(string name, Texture value)
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
        }

        public void SetVector(string name, Vector4 value)
        {
        }

        public void SetFloat(string name, float value)
        {
        }
    }

    public sealed class MaterialPropertyBlock
    {
        public void SetFloat(string name, float value)
        {
        }

        public void SetTexture(string name, Texture value)
        {
        }
    }

    public class Renderer : Component
    {
        public Material material { get; } = new Material();

        /// <summary>
        /// Unlike Unity, which fills dest with the renderer's current block, this leaves dest as it
        /// was.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    // Nothing is simulated: only the duration is kept (the game reads it).
    public class ParticleSystem : Component
    {
        private float _duration = 5f;

        // Writes through to its system, as in Unity, so a copy is enough to set it.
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

            /// <summary>
            /// This setter and the loop setter below drop their value, unlike Unity, where the
            /// module keeps both settings and lets them be read back.
            /// </summary>
            public float simulationSpeed
            {
                set { }
            }

            public bool loop
            {
                set { }
            }
        }

        public MainModule main => new MainModule(this);

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        // Nothing is animated.
        public void Play(string stateName)
        {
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

        /// <summary>
        /// The volumeScale argument is ignored here, while Unity uses it to scale the one-shot's
        /// loudness.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null)
            {
                _oneShotEnd = Math.Max(_oneShotEnd, Time.time + clip.length);
            }
        }
    }
}
