/*
 * Flattens a hierarchy. Renderers whose own or ancestor name contains an excluded word are
 * skipped, and the rest are grouped by shared material. Each mesh is queued with a matrix into its
 * group head's space. The source filters and renderers are then destroyed, and every head gets a
 * new filter and renderer holding the combined mesh. MeshData and Attach form a manual merge that
 * rebuilds vertex, normal, tangent and index arrays in the first mesh's space.
 */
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
    /// Lower-case substrings. A renderer under an object named "FrontTire" is skipped because
    /// "fronttire" contains "tire".
    /// </summary>
    private static string[] Exceptions = new string[] { "rimsdummy", "exhaust", "lightplane", "brakelightmesh", "volumelightplane" ,"lefttrail"
    ,"righttrail","shadow","siren","disk","ring","tire","character","halo"};

    void Start()
    {
        ResolveGameObject(obj);
    }

    public static void ResolveGameObject(GameObject obj)
    {
        Dictionary<Material, MeshDataHolder> holders = new Dictionary<Material, MeshDataHolder>();

        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        // Includes a renderer on obj itself.
        var meshList = new List<MeshRenderer>(obj.GetComponentsInChildren<MeshRenderer>());
        RemoveExceptions(meshList);

        foreach (var item in meshList)
        {
            // Renderers with several materials, no material or no mesh keep their components and
            // stay separate.
            if (item.GetComponent<Renderer>().sharedMaterials.Length > 1)
            {
                Debug.LogWarning(item.name + " has multi material :(");
                continue;
            }

            if (item.sharedMaterial == null) continue;

            var meshFilter = item.GetComponent<MeshFilter>();

            if (meshFilter == null || meshFilter.mesh == null)
            {
                Debug.LogWarning(item.name + " has no meshfilter or mesh is null");
                continue;
            }

            // The first renderer with a mesh per material becomes the head, and all others are
            // expressed in its local space.
            if (!holders.ContainsKey(item.sharedMaterial))
            {
                holders.Add(item.sharedMaterial, new MeshDataHolder() { head = item.transform});
            }

            // The implicit conversion to MeshData snapshots the mesh arrays and the transform's
            // matrices.
            holders[item.sharedMaterial].meshdataList.Add(meshFilter);

            var relativeMatrix = Matrix4x4.identity;

            if (item.transform != holders[item.sharedMaterial].head)
            {
                // Maps the item's local space into the head's local space. The head itself keeps
                // identity, so its vertices stay as authored.
                relativeMatrix = holders[item.sharedMaterial].head.worldToLocalMatrix * item.transform.localToWorldMatrix;
            }

            holders[item.sharedMaterial].combineList.Add(new CombineInstance()
            {
                mesh = meshFilter.mesh,
                transform = relativeMatrix,
            });


            // DestroyImmediate removes the components at once, including the head's own filter and
            // renderer, so the next loop can add fresh ones. The mesh stays referenced by the
            // CombineInstance.
            DestroyImmediate(meshFilter);
            DestroyImmediate(item);

        }

        foreach (var item in holders)
        {
            GameObject head = item.Value.head.gameObject;
            MeshFilter filter = head.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = head.AddComponent<MeshRenderer>();
            // Sub-meshes are joined and each CombineInstance matrix is applied, giving one
            // sub-mesh in head space.
            filter.mesh.CombineMeshes(item.Value.combineList.ToArray(), true, true);
            meshRenderer.sharedMaterial = item.Key;

        }

        stopwatch.Stop();
        // Logs elapsed milliseconds and ticks for the whole pass.
        print(stopwatch.ElapsedMilliseconds + " " + stopwatch.ElapsedTicks);
    }

    private static void RemoveExceptions(List<MeshRenderer> list)
    {
        list.RemoveAll((renderer) =>
        {
            for (int i = 0; i < Exceptions.Length; i++)
            {
                if (ContainInSelfOrParents(Exceptions[i], renderer.transform))
                {
                    return true;
                }
            }

            return false;
        });
    }

    /// <summary>
    /// Walks up the parent chain recursively, comparing lower-cased names until the root.
    /// </summary>
    private static bool ContainInSelfOrParents(string value, Transform head)
    {
        if (head.name.ToLower().Contains(value)) return true;
        if (head.parent == null) return false;

        return ContainInSelfOrParents(value, head.parent);
    }

    /// <summary>
    /// Per-material group: the head transform, the MeshData snapshots and the CombineInstances fed
    /// to CombineMeshes.
    /// </summary>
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

        public static implicit operator MeshData(MeshFilter meshFilter)
        {
            Mesh mesh = meshFilter.mesh;

            // Only sub-mesh 0's indices are read, so extra sub-meshes only trigger a warning.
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
        // An empty or null list throws before any mesh is created.
        if (meshes == null || meshes.Count == 0)
        {
            throw new ArgumentNullException();
        }

        // New mesh variable
        Mesh mesh = new Mesh();

        int vertexCount = 0;
        int indexCount = 0;

        for (int i = 0; i < meshes.Count; i++)
        {

            // This first pass sizes the output arrays, so meshes of 4 and 3 vertices give arrays
            // of 7.
            vertexCount += meshes[i].vertexCount;
            indexCount += meshes[i].indices.Length;

        }

        // Pre-allocation of new data objects
        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[vertexCount];
        Vector2[] texcoords = new Vector2[vertexCount];
        Vector4[] tangents = new Vector4[vertexCount];
        int[] triangles = new int[indexCount];

        // The first mesh's space is the output space, so that mesh's vertices come back unchanged.
        Matrix4x4 targetMatrix = meshes[0].worldToLocalMatrix;

        Matrix4x4 worldMatrix;
        Vector3 pos;
        Vector3 attachedNormal;
        Vector3 attachedTangent;
        int counter = 0;
        int offset = 0;
        int normalCount;
        int tangentCount;
        int texcoordCount;
        for (int i = 0; i < meshes.Count; i++)
        {
            // Put the local vertex data into world space, then transform it into new mesh's space
            worldMatrix = meshes[i].localToWorldMatrix;
            normalCount = meshes[i].normals.Length;
            tangentCount = meshes[i].tangents.Length;
            texcoordCount = meshes[i].uv.Length;
            for (int j = 0; j < meshes[i].vertexCount; ++j)
            {


                pos = worldMatrix.MultiplyPoint(meshes[i].vertices[j]);
                vertices[j + offset] = targetMatrix.MultiplyPoint(pos);
                // A mesh without normals, tangents or UVs leaves zeros in its slice of those
                // arrays.
                if (normalCount > 0)
                {
                    attachedNormal = worldMatrix.MultiplyVector(meshes[i].normals[j]);
                    normals[j + offset] = targetMatrix.MultiplyVector(attachedNormal);
                }
                if (texcoordCount > 0) texcoords[j + offset] = meshes[i].uv[j];


                if (tangentCount > 0)
                {
                    attachedTangent = worldMatrix.MultiplyVector(meshes[i].tangents[j]);
                    tangents[j + offset] = targetMatrix.MultiplyVector(attachedTangent);
                }
            }

            for (int j = 0; j < meshes[i].indices.Length; ++j)
            {
                // Shifts indices by the vertices already written: with a 4-vertex first mesh,
                // index 0 of the second becomes 4.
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
        // Bounds are recomputed from the new vertices.
        mesh.RecalculateBounds();

        return mesh;
    }
}
