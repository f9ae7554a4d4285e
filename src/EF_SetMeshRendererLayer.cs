/*
 * Gives every MeshRenderer and SkinnedMeshRenderer on this object and its children the
 * sortingOrder LayerOrder. This happens once, in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class EF_SetMeshRendererLayer : MonoBehaviour
{
    [System.NonSerialized]
    public MeshRenderer[] meshRenderer;
    public SkinnedMeshRenderer[] skinnmeshRenderer;
    public int LayerOrder;
    void Awake()
    {
        // Both arrays are filled here, which overwrites any inspector value. Renderers added
        // later, or a later change to LayerOrder, have no effect.
        meshRenderer = this.GetComponentsInChildren<MeshRenderer>();
        skinnmeshRenderer = this.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (var skinn in skinnmeshRenderer)
        {
            skinn.sortingOrder = LayerOrder;
        }
        foreach (var sk in meshRenderer)
        {
            sk.sortingOrder = LayerOrder;
        }
    }
}
