// Stand-in for UnityEngine's rendering data (Mesh, MeshFilter, Renderer, Material, Gradient, ParticleSystem, Gizmos):
// nothing is drawn; each keeps the values the scripts set so that the host can read them.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private int[] meshTriangles = new int[0];
        private Vector2[] meshUv = new Vector2[0];

        public Vector3[] vertices
        {
            get => meshVertices;
            set => meshVertices = value;
        }

        // As in Unity, indices past the vertices are refused with an error
        public int[] triangles
        {
            get => meshTriangles;
            set
            {
                if (value.Any(i => i < 0 || i >= meshVertices.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                meshTriangles = value;
            }
        }

        // As in Unity, one uv per vertex or the array is refused with an error
        public Vector2[] uv
        {
            get => meshUv;
            set
            {
                if (value.Length != meshVertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                meshUv = value;
            }
        }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshTriangles = new int[0];
            meshUv = new Vector2[0];
        }

        /// <summary>
        /// Empty here, whereas Unity's RecalculateNormals works out the mesh normals from its
        /// triangles; this stub computes and stores no normals at all.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        public Color color = Color.white;

        internal Material()
        {
        }

        /// <summary>
        /// Copies only the name and colour, whereas Unity's copy constructor also takes over the
        /// source material's shader and all its other properties.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        [SerializeField] private Material[] sharedMaterials = { new Material { name = "Default-Material" } };
        private bool instanced;

        public Material material => materials[0];

        // As in Unity, the first use gives this renderer its own copies of its materials
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
            set
            {
                sharedMaterials = value;
                instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private List<float> blendShapeWeights = new List<float>();

        public float GetBlendShapeWeight(int index) => index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f;

        public void SetBlendShapeWeight(int index, float value)
        {
            while (blendShapeWeights.Count <= index)
            {
                blendShapeWeights.Add(0f);
            }
            blendShapeWeights[index] = value;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    // Colour keys blended linearly; no keys is plain white, as Unity's default gradient
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0)
            {
                return Color.white;
            }
            var keys = colorKeys.OrderBy(k => k.time).ToArray();
            time = Mathf.Clamp(time, keys[0].time, keys[keys.Length - 1].time);
            int next = Array.FindIndex(keys, k => k.time >= time);
            if (next <= 0)
            {
                return keys[0].color;
            }
            GradientColorKey a = keys[next - 1];
            GradientColorKey b = keys[next];
            return Color.Lerp(a.color, b.color, (time - a.time) / (b.time - a.time));
        }
    }

    // Keeps its main-module settings; Play starts a run of main.duration seconds
    public class ParticleSystem : Component
    {
        [SerializeField] private Color startColor = Color.white;
        [SerializeField] private float duration = 5f;
        [SerializeField] private float startLifetime = 5f;
        [SerializeField] private bool playOnAwake = true;
        private float playedAt = float.NegativeInfinity;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Playing ends duration seconds after Play, whatever startLifetime is. In Unity, a looping
        /// system, which is the default, keeps playing, and a finished run still counts as playing
        /// until its last particles have died.
        /// </summary>
        public bool isPlaying => Time.time - playedAt < duration;

        public void Play() => playedAt = Time.time;

        private void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                // Keeps only the single colour, whereas Unity's MinMaxGradient can also hold
                // gradient and random-between modes.
                set => system.startColor = value.color;
            }

            public float duration
            {
                get => system.duration;
                set => system.duration = value;
            }

            public MinMaxCurve startLifetime
            {
                get => system.startLifetime;
                set => system.startLifetime = value.constantMax;
            }

            public bool playOnAwake
            {
                get => system.playOnAwake;
                set => system.playOnAwake = value;
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }

        public struct MinMaxCurve
        {
            public float constantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
        }
    }

    // Editor drawing: nothing to draw on
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
