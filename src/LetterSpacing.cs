/*
 * UI mesh effect that spreads apart the characters of a Text on the same GameObject by shifting
 * each character's vertices horizontally. ModifyMesh runs when the graphic rebuilds its vertices,
 * and the spacing setter marks the vertices dirty to trigger that. Characters are located by
 * assuming six consecutive stream vertices per character plus one extra group per newline. Each
 * line is shifted so that its aligned edge or center stays put.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
public class LetterSpacing : BaseMeshEffect
{

    [SerializeField]
    private float m_spacing;

    protected LetterSpacing() { }

    public float spacing
    {
        get { return m_spacing; }
        set
        {
            // Equal values return early, so no mesh rebuild is requested.
            if (m_spacing == value)
                return;
            m_spacing = value;

            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        // An inactive effect leaves the mesh untouched.
        if (!IsActive())
            return;
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        Text m = this.GetComponent<Text>();
        if (m == null)
        {
            // Without a Text component the stream has been read but the mesh is left as it was.
            return;
        }
        var strs = m.text.Split('\n');
        Vector3 offset;
        // Example: spacing 10 at fontSize 30 gives 3 units between neighboring characters.
        float letterSpace = spacing * m.fontSize / 100f;
        float r = 0;//对齐方式的偏移系数
        int index = 0;//字符的索引
        // r is the share of a line's added width moved back to the left: 0 keeps the left edge,
        // 0.5 keeps the center, 1 keeps the right edge.
        switch (m.alignment)
        {
            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                r = 0;
                break;
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                r = 0.5f;
                break;
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                r = 1;
                break;
        }

        for (int j = 0; j < strs.Length; j++)
        {
            string text = strs[j];
            // Example: a centered five-character line with letterSpace 3 gives firstSpace =
            // 4*3*0.5 = 6, so the offsets are -6, -3, 0, 3, 6.
            float firstSpace = (text.Length - 1) * letterSpace * r;

            for (int i = 0; i < text.Length; i++)
            {
                // Each character is taken as six stream vertices, two triangles, starting at
                // index*6.
                int _leftv0Index = index * 6 + 0;
                int _leftv1Index = index * 6 + 1;
                int _leftv2Index = index * 6 + 2;
                int _leftv3Index = index * 6 + 3;
                int _leftv4Index = index * 6 + 4;
                int _leftv5Index = index * 6 + 5;

                // 检查是否右到达右顶点的索引值, 大于说明已经结束
                if (_leftv3Index > verts.Count - 1)
                {
                    // Returning here skips the write-back below, so the mesh keeps its original
                    // positions for every character.
                    return;
                }

                UIVertex _leftV0 = verts[_leftv0Index];
                UIVertex _leftV1 = verts[_leftv1Index];
                UIVertex _leftV2 = verts[_leftv2Index];
                UIVertex _leftV3 = verts[_leftv3Index];
                UIVertex _leftV4 = verts[_leftv4Index];
                UIVertex _leftV5 = verts[_leftv5Index];

                // 向右移动的距离
                offset = Vector3.right * (letterSpace * i - firstSpace);
                _leftV0.position += offset;
                _leftV1.position += offset;
                _leftV2.position += offset;
                _leftV3.position += offset;
                _leftV4.position += offset;
                _leftV5.position += offset;

                verts[_leftv0Index] = _leftV0;
                verts[_leftv1Index] = _leftV1;
                verts[_leftv2Index] = _leftV2;
                verts[_leftv3Index] = _leftV3;
                verts[_leftv4Index] = _leftV4;
                verts[_leftv5Index] = _leftV5;
                index++;
            }
            // Skips the six-vertex group taken to belong to the newline removed by Split('\n').
            index++;
        }

        // The modified stream replaces the whole mesh.
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
        verts.Clear();
    }

}
