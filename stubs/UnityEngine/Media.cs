// Stand-in of the Unity engine: renderers, materials, lights, particle systems and sound. Nothing
// is drawn or heard: Play and Stop print one line each, so a run shows what would be seen and heard.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];
        bool _own;

        /// <summary>The renderer's own copies, made on first read, as Unity does.</summary>
        public Material[] materials
        {
            get
            {
                if (!_own)
                {
                    _own = true;
                    for (int i = 0; i < _materials.Length; i++)
                        _materials[i] = new Material(_materials[i]);
                }
                return _materials;
            }
            set
            {
                _materials = value;
                _own = false;
            }
        }

        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                if (materials.Length == 0)
                    _materials = new Material[1];
                _materials[0] = value;
            }
        }

        internal override void OnCloned()
        {
            _own = false;
        }
    }

    public class Light : Component
    {
    }

    internal static class Report
    {
        /// <summary>One line: time, what happens, to what and where.</summary>
        internal static void Line(string what, Component source) =>
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:F2}s] {1} {2} at {3}", Time.time, what, source.name, source.transform.position));
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient _startColor;
        float _startRotation;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
            Report.Line("effect plays:", this);
        }

        /// <summary>Prints only when it was playing.</summary>
        public void Stop()
        {
            if (isPlaying)
                Report.Line("effect stops:", this);
            isPlaying = false;
        }

        /// <summary>Writes through to its particle system, as Unity's module does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }

            /// <summary>In radians.</summary>
            public float startRotation { get => _system._startRotation; set => _system._startRotation = value; }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500, spatialBlend;

        /// <summary>
        /// Stays true until Stop is called, while in Unity it turns false by itself once a clip
        /// that does not loop has finished.
        /// </summary>
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Reports and counts as playing even with no clip, where Unity plays nothing.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Report.Line("sound '" + (clip == null ? "" : clip.name) + "' plays from", this);
        }

        public void Stop()
        {
            if (isPlaying)
                Report.Line("sound stops from", this);
            isPlaying = false;
        }
    }
}
