using UnityEngine;
using System.Collections.Generic;
using System;

using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// Merges every single-material renderer under a root into one mesh per material. Each merged mesh
/// sits on the first renderer found with that material and a mesh.
/// </summary>
public class MeshCombiner : MonoBehaviour
{

    public GameObject obj;

    /// <summary>
    /// Lowercase name fragments. A renderer whose own name or any ancestor's contains one is left
    /// untouched.
    /// </summary>
    private static string[] Exceptions = new string[] { "rimsdummy", "exhaust", "lightplane", "brakelightmesh", "volumelightplane" ,"lefttrail"
    ,"righttrail","shadow","siren","disk","ring","tire","character","halo"};

    void Start()
    {
        ResolveGameObject(obj);
    }

    public static void ResolveGameObject(GameObject obj)
    {
        Dictionary<Material, MeshDataHolder> list = new Dictionary<Material, MeshDataHolder>();

        Stopwatch st = new Stopwatch();
        st.Start();

        // Inactive children are not collected and keep their own meshes.
        var meshList = new List<MeshRenderer>(obj.GetComponentsInChildren<MeshRenderer>());
        RemoveExceptions(meshList);

        foreach (var item in meshList)
        {
            // Renderers with several materials are skipped and keep their own mesh.
            if (item.GetComponent<Renderer>().sharedMaterials.Length > 1)
            {
                Debug.LogWarning(item.name + " has multi material :(");
                continue;
            }

            if (item.sharedMaterial == null) continue;

            var mesh = item.GetComponent<MeshFilter>();

            if (mesh == null || mesh.mesh == null)
            {
                Debug.LogWarning(item.name + " has no meshfilter or mesh is null");
                continue;
            }

            // The first renderer with a mesh per material becomes the head, and all others are
            // expressed in its local space.
            if (!list.ContainsKey(item.sharedMaterial))
            {
                list.Add(item.sharedMaterial, new MeshDataHolder() { head = item.transform});
            }

            // The implicit conversion to MeshData copies the mesh arrays, so it must run before
            // the DestroyImmediate below.
            list[item.sharedMaterial].meshdataList.Add(mesh);

            var relativeMatrix = Matrix4x4.identity;

            // The head keeps the identity matrix, so its own vertices stay in place.
            if (item.transform != list[item.sharedMaterial].head)
            {
                // Item local space to world space, then world space into the head's local space.
                relativeMatrix = list[item.sharedMaterial].head.worldToLocalMatrix * item.transform.localToWorldMatrix;
            }

            list[item.sharedMaterial].combineList.Add(new CombineInstance()
            {
                mesh = mesh.mesh,
                transform = relativeMatrix,
            });


            // Removing the original filter and renderer stops the geometry being drawn twice. It
            // also frees the head's slots, so AddComponent below works.
            DestroyImmediate(mesh);
            DestroyImmediate(item);

        }

        foreach (var item in list)
        {
            GameObject me = item.Value.head.gameObject;
            MeshFilter filter = me.AddComponent<MeshFilter>();
            MeshRenderer rend = me.AddComponent<MeshRenderer>();
            // Merges into a single submesh and applies each transform. The new filter's mesh
            // starts empty.
            filter.mesh.CombineMeshes(item.Value.combineList.ToArray(), true, true);
            rend.sharedMaterial = item.Key;

        }

        st.Stop();
        print(st.ElapsedMilliseconds + " " + st.ElapsedTicks);
    }

    private static void RemoveExceptions(List<MeshRenderer> list)
    {
        list.RemoveAll((p) =>
        {
            for (int i = 0; i < Exceptions.Length; i++)
            {
                if (ContainInSelfOrParents(Exceptions[i], p.transform))
                {
                    return true;
                }
            }

            return false;
        });
    }

    /// <summary>
    /// Only the node name is lowercased, so Exceptions entries must stay lowercase. The check walks
    /// every ancestor up to the root.
    /// </summary>
    private static bool ContainInSelfOrParents(string value, Transform head)
    {
        if (head.name.ToLower().Contains(value)) return true;
        if (head.parent == null) return false;

        return ContainInSelfOrParents(value, head.parent);
    }

    private class MeshDataHolder
    {
        public Transform head;
        public List<MeshData> meshdataList = new List<MeshData>();
        public List<CombineInstance> combineList = new List<CombineInstance>();
    }

    private class MeshData
    {
        public int vertexCount;
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public Vector4[] tangents;
        public int[] indices;

        public Matrix4x4 localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix;

        /// <summary>
        /// Only submesh 0 indices are copied, and extra submeshes are just warned about.
        /// </summary>
        public static implicit operator MeshData(MeshFilter meshFilter)
        {
            Mesh mesh = meshFilter.mesh;

            if (mesh.subMeshCount > 1)
            {
                Debug.LogWarning(meshFilter.name + " has submesh");
            }

            return new MeshData()
            {
                vertexCount = mesh.vertexCount,
                vertices = mesh.vertices,
                normals = mesh.normals,
                uv = mesh.uv,
                tangents = mesh.tangents,
                indices = mesh.GetIndices(0),

                localToWorldMatrix = meshFilter.transform.localToWorldMatrix,
                worldToLocalMatrix = meshFilter.transform.worldToLocalMatrix,
            };
        }
    }

    private static Mesh Attach(List<MeshData> meshes)
    {
        if (meshes == null || meshes.Count == 0)
        {
            throw new ArgumentNullException();
        }

        // New mesh variable
        Mesh mesh = new Mesh();

        int _vertexCount = 0;
        int _indecesCount = 0;

        for (int i = 0; i < meshes.Count; i++)
        {

            _vertexCount += meshes[i].vertexCount;
            _indecesCount += meshes[i].indices.Length;

        }

        // Pre-allocation of new data objects
        Vector3[] vertices = new Vector3[_vertexCount];
        Vector3[] normals = new Vector3[_vertexCount];
        Vector2[] texcoords = new Vector2[_vertexCount];
        Vector4[] tangents = new Vector4[_vertexCount];
        int[] triangles = new int[_indecesCount];

        Matrix4x4 deafultmatrix = meshes[0].worldToLocalMatrix;

        Matrix4x4 worldmatrix;
        Vector3 pos;
        Vector3 attachedNormal;
        Vector3 attachedtangent;
        int counter = 0;
        int offset = 0;
        int normalCount;
        int tangentCount;
        int texcoordCount;
        for (int i = 0; i < meshes.Count; i++)
        {
            // Put the local vertex data into world space, then transform it into new mesh's space
            worldmatrix = meshes[i].localToWorldMatrix;
            normalCount = meshes[i].normals.Length;
            tangentCount = meshes[i].tangents.Length;
            texcoordCount = meshes[i].uv.Length;
            for (int j = 0; j < meshes[i].vertexCount; ++j)
            {


                pos = worldmatrix.MultiplyPoint(meshes[i].vertices[j]);
                vertices[j + offset] = deafultmatrix.MultiplyPoint(pos);
                if (normalCount > 0)
                {
                    attachedNormal = worldmatrix.MultiplyVector(meshes[i].normals[j]);
                    normals[j + offset] = deafultmatrix.MultiplyVector(attachedNormal);
                }
                if (texcoordCount > 0) texcoords[j + offset] = meshes[i].uv[j];


                if (tangentCount > 0)
                {
                    attachedtangent = worldmatrix.MultiplyVector(meshes[i].tangents[j]);
                    tangents[j + offset] = deafultmatrix.MultiplyVector(attachedtangent);
                }
            }

            for (int j = 0; j < meshes[i].indices.Length; ++j)
            {
                triangles[j + counter] = (meshes[i].indices[j] + offset);
            }

            counter += meshes[i].indices.Length;
            offset += meshes[i].vertexCount;
        }
        // Pass the aggregated data to the new mesh
        mesh.vertices = vertices;
        mesh.normals = normals;

        mesh.tangents = tangents;
        mesh.uv = texcoords;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        mesh.RecalculateBounds();

        return mesh;
    }
}
