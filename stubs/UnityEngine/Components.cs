// Stand-in for UnityEngine's audio, Animator, ParticleSystem and renderer components: plain state, sounds and animator states logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        // playback state: a copy made by Instantiate starts silent
        [NonSerialized] float m_EndTime = float.NegativeInfinity;   // game time the played clip ends (non-loop)
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_OneShotEnd = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// playOnAwake is only stored: nothing starts the clip on its own here, whereas Unity plays
        /// it when the source becomes enabled.
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                bool main = m_Playing && clip != null && (loop || Time.time < m_EndTime);
                return main || Time.time < m_OneShotEnd;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            Console.WriteLine("[sound] " + clip.name);
            m_Playing = true;
            m_EndTime = Time.time + clip.length;
        }

        /// <summary>
        /// volumeScale is ignored in this stub: the one-shot only writes its clip name and keeps
        /// isPlaying true for the clip's length, while Unity mixes it in at volume times
        /// volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            Console.WriteLine("[sound] " + clip.name);
            m_OneShotEnd = Math.Max(m_OneShotEnd, Time.time + clip.length);
        }

        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = float.NegativeInfinity;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>Stand-in only: the state last started with Play.</summary>
        [field: NonSerialized] public string currentState { get; private set; }

        /// <summary>
        /// layer and normalizedTime are ignored and nothing is animated, since the state name is
        /// only recorded and logged; Unity moves the animator into that state on the layer at the
        /// given time.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentState = stateName;
            Console.WriteLine("[anim] " + gameObject.name + ": " + stateName);
        }
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        Color m_StartColor = Color.white;

        public bool isPlaying { get { return m_Playing; } }
        public MainModule main { get { return new MainModule(this); } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_Playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_Playing = false;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                // Only the single color is kept, whereas Unity's MinMaxGradient also carries
                // gradient and two-color modes.
                set { m_System.m_StartColor = value.color; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class Renderer : Component
    {
        Material m_Material;
        [NonSerialized] bool m_Instanced;   // a copy made by Instantiate shares the material until it reads its own

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; m_Instanced = false; }
        }

        /// <summary>This renderer's own material: the shared one is copied the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material);
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        static Material s_Default;

        // Unity gives every sprite renderer the shared "Sprites-Default" material.
        public SpriteRenderer()
        {
            if (s_Default == null) s_Default = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = s_Default;
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum LineTextureMode { Stretch = 0, Tile = 1 }

    public sealed class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };

        public LineTextureMode textureMode { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        [Obsolete("Use positionCount instead.")]
        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Count; i++) m_Positions[i] = positions[i];
        }
    }
}
