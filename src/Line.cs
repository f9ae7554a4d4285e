/*
 * Records a contiguous run of vertex indices for a line of text at six vertices per character:
 * length 3 starting at 12 covers 18 vertices, indices 12 through 29.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Line
{
    private int _startVertexIndex;
    private int _endVertexIndex;
    private int _vertexCount;

    public int StartVertexIndex
    {
        get { return _startVertexIndex; }
    }

    public int EndVertexIndex
    {
        get { return _endVertexIndex; }
    }

    public int VertexCount
    {
        get
        {
            return _vertexCount;
        }
    }

    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        _endVertexIndex = (length * 6) - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }
}
