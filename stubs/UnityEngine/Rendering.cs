// Stand-in for Unity's Material, Shader, Renderer, MeshRenderer, LineRenderer and ParticleSystem (UnityEngine): plain stored values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        public Shader(string name) { this.name = name; }

        /// <summary>Shaders are not compiled here: any name gives the one Shader of that name.</summary>
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out Shader s) || s == null) known[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public Material(Shader shader) { this.shader = shader; name = ""; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;
        [SerializeField] bool m_Enabled = true;
        [System.NonSerialized] Material instance;   // this renderer's own copy, made on the first read of material

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; instance = null; }
        }

        /// <summary>The renderer's own copy of its material ("name (Instance)"), made on first read.</summary>
        public Material material
        {
            get
            {
                if (instance == null && m_SharedMaterial != null)
                {
                    instance = new Material(m_SharedMaterial);
                    instance.name = m_SharedMaterial.name + " (Instance)";
                    m_SharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();

        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class ParticleSystem : Component { }
}
