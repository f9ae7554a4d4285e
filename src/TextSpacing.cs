/*
 * Adds extra spacing to UI text by moving glyph vertices in the mesh. The stream holds six
 * vertices per glyph. A new line is detected when a glyph's leftmost x is at or left of the
 * leftmost x seen so far. Each glyph then shifts right by (column - 1) * spacing_x and down by
 * (line - 1) * spacing_y, so with spacing_x 2 the third glyph on the first line moves 4 right.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float spacing_x;
    public float spacing_y;

    private List<UIVertex> mVertexList;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (spacing_x == 0 && spacing_y == 0)
            return;

        if (!IsActive())
            return;

        if (vh.currentVertCount == 0)
            return;

        if (mVertexList == null)
            mVertexList = new List<UIVertex>();

        vh.GetUIVertexStream(mVertexList);

        int strCount = 1;
        int strCol = 2;

        // The first glyph sets the starting left edge and is never moved; the loop starts at the
        // second glyph with column 2.
        float MinMark = mVertexList.GetRange(0, 6).Min(v => v.position.x);
        int len = mVertexList.Count;

        int index = 6;
        while (index < len)
        {
            if (index % 6 == 0)
            {
                float Temp = mVertexList.GetRange(index, 6).Min(v => v.position.x);
                if (Temp <= MinMark)
                {
                    MinMark = Temp;
                    strCount++;
                    strCol = 1;
                }
            }

            for (int i = 0; i < 6; i++)
            {
                UIVertex tr = mVertexList[index];
                tr.position += Vector3.right * (strCol - 1) * spacing_x;
                tr.position += Vector3.down * (strCount - 1) * spacing_y;
                mVertexList[index] = tr;
                index++;
            }

            strCol++;
        }

        // The edited stream replaces the whole mesh.
        vh.Clear();
        vh.AddUIVertexTriangleStream(mVertexList);
    }
}
