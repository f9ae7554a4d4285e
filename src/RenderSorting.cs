/*
 * Sets sorting orders on listed renderers as baseLayerOrder plus a per-renderer offset.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class RenderSorting : MonoBehaviour
{
    public MeshRenderer[] meshRenderer;
    public SkinnedMeshRenderer[] skinnmeshRenderer;
    public int[] selfLayerSetting;
    public int baseLayerOrder;
    void Awake()
    {
        SetLayer();
    }

    public void SetLayer()
    {
        // Offsets run through selfLayerSetting with mesh renderers first and skinned ones after.
        // With two mesh renderers, one skinned renderer and {0,1,2} at base 100, the orders are
        // 100, 101 and 102.
        int meshRenderarLength=0;
        for (int i = 0; i < meshRenderer.Length; i++)
        {
            meshRenderer[i].sortingOrder = selfLayerSetting[i] + baseLayerOrder;
            meshRenderarLength = i + 1;
        }
        for (int i = 0; i < skinnmeshRenderer.Length; i++)
        {
            skinnmeshRenderer[i].sortingOrder = selfLayerSetting[meshRenderarLength+i]+ baseLayerOrder;
        }
    }


}
