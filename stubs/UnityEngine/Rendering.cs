// Stand-in for Unity 4's rendering types (not the engine's code): Renderer, LineRenderer, Material, Shader,
// Texture, Texture2D, RenderTexture, ParticleSystem, ParticleEmitter, Graphics. They keep what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture { }

    //---------------------------------------------------------------------------------------------

    public sealed class Shader : Object
    {
        // There are no shader files: any name gives a blank shader of that name.
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }

        // Nothing is drawn, so nothing reads shader globals.
        public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }
    }

    //---------------------------------------------------------------------------------------------

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        internal Material() : this(Shader.Find("Diffuse")) { }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return m_Colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return m_Textures.TryGetValue(propertyName, out value) ? value : null;
        }

        // A copy for one renderer, named as Unity names it.
        internal Material Internal_Instance()
        {
            Material copy = new Material();
            copy.name = name + " (Instance)";
            copy.shader = shader;
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }
    }

    //---------------------------------------------------------------------------------------------

    public class Renderer : Component
    {
        Material m_SharedMaterial;
        [System.NonSerialized] bool m_Instanced;   // a copy made by Instantiate makes its own instance again

        public bool enabled { get; set; } = true;
        public bool useLightProbes { get; set; }
        public bool receiveShadows { get; set; } = true;

        // As in Unity, reading it gives this renderer its own copy of the shared material (" (Instance)").
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    if (m_SharedMaterial == null)
                    {
                        m_SharedMaterial = new Material();
                        m_SharedMaterial.name = "Default-Diffuse";
                    }
                    m_SharedMaterial = m_SharedMaterial.Internal_Instance();
                    m_Instanced = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_Instanced = true; }
        }

        // There is no mesh: the bounds are those of a unit cube (a primitive's mesh) under the transform.
        public Bounds bounds
        {
            get
            {
                Bounds result = new Bounds(transform.position, Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 local = new Vector3((corner & 1) != 0 ? 0.5f : -0.5f, (corner & 2) != 0 ? 0.5f : -0.5f, (corner & 4) != 0 ? 0.5f : -0.5f);
                    result.Encapsulate(transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, local));
                }
                return result;
            }
        }

        // Seen by an enabled camera of the scene: its centre is in the camera's view and the camera draws its layer.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Vector3 center = bounds.center;
                foreach (Camera camera in Camera.allCameras)
                {
                    Vector3 view = camera.WorldToViewportPoint(center);
                    if ((camera.cullingMask & (1 << gameObject.layer)) != 0 && view.x >= 0f && view.x <= 1f && view.y >= 0f && view.y <= 1f
                        && view.z >= camera.nearClipPlane && view.z <= camera.farClipPlane)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] m_Positions = new Vector3[0];
        internal float m_StartWidth = 1f;
        internal float m_EndWidth = 1f;

        public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, count); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
    }

    //---------------------------------------------------------------------------------------------

    public sealed class ParticleSystem : Component
    {
        internal bool m_Playing;

        public bool enableEmission { get; set; } = true;
        public float duration { get; set; } = 5f;

        public void Play(bool withChildren = true) { m_Playing = true; }
        public void Stop(bool withChildren = true) { m_Playing = false; }
    }

    public sealed class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    //---------------------------------------------------------------------------------------------

    public sealed class Graphics
    {
        // Nothing is drawn.
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }
}
