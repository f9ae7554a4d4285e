using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image that draws nothing, because its mesh is cleared. Its clickable area is the
/// PolygonCollider2D shape.
/// </summary>
[RequireComponent(typeof(PolygonCollider2D))]
public class UIPolygon : Image
{
	private PolygonCollider2D _polygon;

	private PolygonCollider2D polygon
	{
		get
		{
			if(_polygon == null)
			{
				_polygon = GetComponent<PolygonCollider2D>(); 
			}
			return _polygon;
		}
	}
	protected UIPolygon()
	{
		useLegacyMeshGeneration = true;
	}
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
	}

	public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		// The eventCamera brings the point into the collider's world space; on a screen space
		// overlay canvas it is null and the screen point is already there.
		return polygon.OverlapPoint(eventCamera == null ? screenPoint : (Vector2)eventCamera.ScreenToWorldPoint(screenPoint));
	}
}
