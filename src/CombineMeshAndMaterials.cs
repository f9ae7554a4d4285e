/*
 * Merges the active child meshes into one mesh drawn with a single material on this object. Each
 * renderer's main texture is copied and packed into one atlas. The i-th packed rectangle is then
 * used to remap the i-th filter's UVs before all meshes are combined under this transform, and the
 * source objects are switched off.
 */
using UnityEngine;

public class CombineMeshAndMaterials : MonoBehaviour
{
    void Start()
    {
        CombineMesh();
    }

    void CombineMesh()
    {
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        Material[] materials = new Material[meshRenderers.Length];

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();

        Texture2D[] textures = new Texture2D[meshRenderers.Length];

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            materials[i] = meshRenderers[i].sharedMaterial;
            // GetPixels needs the source texture to be readable; the copy is a fresh ARGB32
            // texture without mipmaps.
            Texture2D t = materials[i].GetTexture("_MainTex") as Texture2D;
            Texture2D temp = new Texture2D(t.width, t.height, TextureFormat.ARGB32, false);
            temp.SetPixels(t.GetPixels(0, 0, t.width, t.height));
            temp.Apply();
            textures[i] = temp;
        }

        // The merged material copies the first renderer's material, and the atlas replaces its
        // main texture below.
        Material mat = new Material(materials[0].shader);
        mat.CopyPropertiesFromMaterial(materials[0]);

        meshRenderer.sharedMaterial = mat;

        Texture2D tex = new Texture2D(1024, 1024);
        mat.SetTexture("_MainTex", tex);

        // The rects come back in 0..1 atlas UV space, in the same order as textures, with 10
        // pixels of padding and at most 1024 pixels per side.
        Rect[] rects = tex.PackTextures(textures, 10, 1024);
        // The uncompressed copies are only needed for packing.
        foreach (Texture2D temp in textures)
        {
            Destroy(temp);
        }

        for (int i = 0; i < meshFilters.Length; i++)
        {
            if (meshFilters[i].transform == transform)
            {
                continue;
            }

            Rect rect = rects[i];
            // The mesh property gives this object's own mesh instance, so rewriting its UVs leaves
            // the shared asset unchanged.
            Mesh mesh = meshFilters[i].mesh;

            Vector2[] uvs = new Vector2[mesh.uv.Length];

            for (int j = 0; j < uvs.Length; j++)
            {
                // Each UV is scaled and then offset into the rectangle: with rect.x 0.5 and width
                // 0.25, u 0.4 maps to 0.5 + 0.1 = 0.6.
                uvs[j].x = rect.x + mesh.uv[j].x * rect.width;
                uvs[j].y = rect.y + mesh.uv[j].y * rect.height;
            }

            mesh.uv = uvs;

            combine[i].mesh = mesh;
            combine[i].transform = transform.worldToLocalMatrix * meshFilters[i].transform.localToWorldMatrix;
            // Hidden so that only the merged mesh renders.
            meshFilters[i].gameObject.SetActive(false);
        }

        Mesh m = new Mesh();
        // Merging into one submesh matches the single material. Each child's matrix relative to
        // this object is applied, since the merged mesh draws under this transform.
        m.CombineMeshes(combine, true, true);
        meshFilter.mesh = m;
    }
}
