// Stand-in for Unity's uGUI Graphic, VertexHelper, UIVertex, BaseMeshEffect and GraphicRaycaster (UnityEngine.UI), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    /// <summary>Vertices plus triangle indices; the stream form lists three vertices per triangle.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddTriangle(int a, int b, int c) => indices.AddRange(new[] { a, b, c });
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = verts[i];
        public void SetUIVertex(UIVertex vertex, int i) => verts[i] = vertex;
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
        public void AddUIVertexTriangleStream(List<UIVertex> stream)
        {
            foreach (var v in stream) { indices.Add(verts.Count); verts.Add(v); }
        }
        // A quad as four vertices (bottom-left, top-left, top-right, bottom-right) and two triangles: six stream vertices.
        internal void AddQuad(float x0, float y0, float x1, float y1, Color32 c)
        {
            int n = verts.Count;
            foreach (var p in new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) })
                verts.Add(new UIVertex { position = p, color = c });
            AddTriangle(n, n + 1, n + 2);
            AddTriangle(n + 2, n + 3, n);
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>
    /// Marks itself dirty on enable and when its look changes; dirty graphics are rebuilt in Engine.EndOfFrame:
    /// OnPopulateMesh, then ModifyMesh of each enabled BaseMeshEffect on the object. The result is in builtVertices.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> dirtyList = new List<Graphic>();
        [NonSerialized] bool dirty;
        [NonSerialized] readonly VertexHelper vh = new VertexHelper();
        /// <summary>Stand-in extra: the triangle stream (6 vertices per quad) of the last rebuild.</summary>
        [NonSerialized] public readonly List<UIVertex> builtVertices = new List<UIVertex>();
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
        protected bool useLegacyMeshGeneration { get; set; }

        protected override void OnEnable() => SetAllDirty();

        public virtual void SetAllDirty() => SetVerticesDirty();
        public virtual void SetVerticesDirty()
        {
            if (!dirty) { dirty = true; dirtyList.Add(this); }
            Engine.EndOfFrame -= RebuildDirty;
            Engine.EndOfFrame += RebuildDirty;
        }

        static void RebuildDirty()
        {
            var list = dirtyList.ToArray();
            dirtyList.Clear();
            foreach (var g in list)
            {
                g.dirty = false;
                if (g != null && g.IsActive()) g.Rebuild();
            }
        }

        void Rebuild()
        {
            vh.Clear();
            OnPopulateMesh(vh);
            foreach (var e in GetComponents<BaseMeshEffect>())
                if (e.enabled) e.ModifyMesh(vh);
            vh.GetUIVertexStream(builtVertices);
        }

        /// <summary>Default mesh: one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            vh.AddQuad(r.xMin, r.yMin, r.xMax, r.yMax, color);
        }

        /// <summary>False when an ICanvasRaycastFilter on this object or a parent rejects the point.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var f in t.GetComponents<ICanvasRaycastFilter>())
                    if (!(f is Behaviour b && !b.enabled) && !f.IsRaycastLocationValid(sp, eventCamera)) return false;
            return true;
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        [NonSerialized] Graphic m_Graphic;
        protected Graphic graphic => m_Graphic ?? (m_Graphic = GetComponent<Graphic>());

        protected override void OnEnable() => graphic?.SetVerticesDirty();
        protected override void OnDisable() => graphic?.SetVerticesDirty();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>Hits the raycast-target graphics under its Canvas whose rect holds the point, topmost (last drawn) first.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        internal static readonly List<GraphicRaycaster> active = new List<GraphicRaycaster>();
        protected override void OnEnable() => active.Add(this);
        protected override void OnDisable() => active.Remove(this);

        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera cam = GetComponent<Canvas>()?.worldCamera;
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                if (g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam) && g.Raycast(eventData.position, cam))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }
    }
}
