// Stand-in for Unity's rendering (renderers, meshes, materials, textures, Camera, Light, ParticleSystem, RenderSettings, GUI): nothing is drawn; values are held.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public enum LightType
    {
        Spot,
        Directional,
        Point
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public enum LightRenderMode
    {
        Auto,
        ForcePixel,
        ForceVertex
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential,
        ExponentialSquared
    }

    public enum MeshTopology
    {
        Triangles = 0
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        // Blank: no pixels.
        public Color32[] GetPixels32() { return new Color32[0]; }

        /// <summary>
        /// Compress does nothing here; Unity's Texture2D.Compress converts the texture to a
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }
    }

    public class RenderTexture : Texture
    {
        public bool isCubemap;

        public RenderTexture() { }

        /// <summary>
        /// Width, height and depth are ignored here; Unity's RenderTexture keeps them as its size
        /// and depth buffer bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
    }

    public class Font : Object
    {
    }

    public class Shader : Object
    {
        public static int globalMaximumLOD = int.MaxValue;

        /// <summary>
        /// The value is dropped here; Unity sets it as a global property that every shader sees.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public int renderQueue = 2000;
        Dictionary<string, object> props = new Dictionary<string, object>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            renderQueue = source.renderQueue;
            props = new Dictionary<string, object>(source.props);
        }

        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : default(Color); }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector4[] tangents = new Vector4[0];
        public Bounds bounds;
        int[] indices = new int[0];

        public int vertexCount { get { return vertices.Length; } }
        /// <summary>
        /// Always one here, and GetIndices and SetIndices below ignore the submesh argument
        /// (SetIndices also ignores the topology), so all indices live in one list; Unity keeps a
        /// separate index list for each submesh.
        /// </summary>
        public int subMeshCount { get { return 1; } }

        public int[] GetIndices(int submesh) { return (int[])indices.Clone(); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { this.indices = (int[])indices.Clone(); }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds.SetMinMax(min, max);
        }

        // Merges positions and indices into one submesh (normals, uv and tangents are not merged).
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> mergedVertices = new List<Vector3>();
            List<int> mergedIndices = new List<int>();
            foreach (CombineInstance part in combine)
            {
                foreach (int index in part.mesh.indices) mergedIndices.Add(index + mergedVertices.Count);
                foreach (Vector3 point in part.mesh.vertices) mergedVertices.Add(useMatrices ? part.transform.MultiplyPoint(point) : point);
            }
            vertices = mergedVertices.ToArray();
            indices = mergedIndices.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        Mesh heldMesh;

        public Mesh mesh { get { return heldMesh ?? (heldMesh = new Mesh()); } set { heldMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material own;

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (own == null || own != sharedMaterial)
                {
                    own = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                    sharedMaterial = own;
                }
                return own;
            }
            set { own = sharedMaterial = value; }
        }

        /// <summary>
        /// At most one entry here, the sharedMaterial; Unity returns every material slot of the
        /// renderer.
        /// </summary>
        public Material[] sharedMaterials { get { return sharedMaterial == null ? new Material[0] : new[] { sharedMaterial }; } }

        /// <summary>
        /// A unit box at the object's position whatever the mesh; Unity's Renderer.bounds encloses
        /// the rendered geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Matrix4x4 projectionMatrix = Matrix4x4.identity;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        float FocalLength { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float pixelsPerUnit = FocalLength / local.z;
            return new Vector3(Screen.width * 0.5f + local.x * pixelsPerUnit, Screen.height * 0.5f + local.y * pixelsPerUnit, local.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 direction = new Vector3(s.x - Screen.width * 0.5f, s.y - Screen.height * 0.5f, FocalLength);
            return new Ray(transform.position, transform.rotation * direction);
        }

        /// <summary>
        /// Renders nothing and always reports success; Unity renders the camera's view into the
        /// cubemap's faces.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return true; }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1, range = 10;
        public LightShadows shadows;
        public LightRenderMode renderMode;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1;
    }

    public struct ParticleCollisionEvent
    {
        public Collider collider;
        public Vector3 velocity;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true, isPlaying;
        public float startSize = 1, startSpeed = 5, startLifetime = 5, emissionRate = 10;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }

        // No particles fly, so no collision is recorded.
        public int GetSafeCollisionEventSize() { return 0; }
        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] events) { return 0; }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f;
        public static Color fogColor = Color.gray;
    }

    public static class GeometryUtility
    {
        // Frustums are not computed: the planes are blank, so every box passes the test below.
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return new Plane[6]; }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, bounds.center) + p.distance + r < 0) return false;
            }
            return true;
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Leaves the hierarchy as it is; Unity merges the static meshes under root into batches.
        /// </summary>
        public static void Combine(GameObject root) { }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public class GUIText : Behaviour
    {
        public string text;
        public Material material = new Material();
    }
}
