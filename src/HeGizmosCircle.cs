/*
 * Draws a solid cube gizmo of size `size` and colour `m_Color` at the object's position in the
 * Scene view, only while Open is true.
 */
using UnityEngine;
public class HeGizmosCircle : MonoBehaviour {

    public Vector3 size;

    public bool Open=false;
    public Color m_Color = Color.green;

    //  一个函数，在Scene视图中绘制Gizmos
    //友情提醒：此函数会在编辑器下自动执行
    void OnDrawGizmos()
    {
        if (Open)
        {
            Gizmos.color = m_Color;
            Gizmos.DrawCube(this.transform.position, size);
        }
    }
}
