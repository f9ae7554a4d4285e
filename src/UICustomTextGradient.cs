/*
 * Mesh effect that recolours a Text's vertices from bottomColor up to topColor by height.
 * ModifyMesh normalises each vertex's y between the lowest and highest vertex. CenterColor then
 * maps that 0..1 value through a midpoint colour reached at center.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// 跟换颜色!!
/// </summary>
[AddComponentMenu("UI/Effects/TextGradient")]
[RequireComponent(typeof(Text))]
public class UICustomTextGradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;
    public Color32 bottomColor = Color.black;


    [Range(0, 1)] public float center = 0.5f;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        var count = vh.currentVertCount;
        if (count == 0)
        {
            return;
        }

        var vertexList = new List<UIVertex>();

        for (var i = 0; i < count; i++)
        {
            var vertex = new UIVertex();
            vh.PopulateUIVertex(ref vertex, i);
            vertexList.Add(vertex);
        }

        // Both bounds start at the first vertex, so the else-if in the scan still finds the true
        // minimum.
        var maxY = vertexList[0].position.y;
        var minY = vertexList[0].position.y;

        for (var i = 1; i < count; i++)
        {
            var y = vertexList[i].position.y;
            if (y > maxY)
                maxY = y;
            else if (y < minY)
                minY = y;
        }

        var h = maxY - minY;

        for (var i = 0; i < count; i++)
        {
            var vert = vertexList[i];
            // The y value is normalised to 0 at the lowest vertex and 1 at the highest.
            var color = CenterColor(bottomColor, topColor, (vert.position.y - minY) / h);
            vert.color = color;
            vh.SetUIVertex(vert, i);
        }
    }
   /// <summary>
   /// 背景颜色
   /// </summary>
   /// <param name="bc"></param>
   /// <param name="tc"></param>
   /// <param name="time"></param>
   /// <returns></returns>
    Color32 CenterColor(Color32 bc, Color32 tc, float time)
    {
        // At either end of the range the whole text takes a single colour.
        if (center == 0) return bc;
        if (center == 1) return tc;
        // The midpoint is always halfway between the two colours; center only moves where that
        // midpoint is reached. With center 0.25, time 0.1 gives Lerp(bottom, mid, 0.4), and time
        // 0.625 gives Lerp(mid, top, 0.5).
        Color32 cETop = Color32.Lerp(bottomColor, topColor, 0.5f);
        Color32 ctop = tc;
        if (time < center)
           ctop = Color32.Lerp(bottomColor, cETop, time / center);
       else
            ctop = Color32.Lerp(cETop, topColor, (time - center) / (1 - center));
        return ctop;
    }
}
