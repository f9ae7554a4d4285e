// Stand-in for Unity's rendering components (MeshFilter, renderers, Camera, Animator and its clips, PolygonCollider2D, Gizmos), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] Mesh own;

        // Like Unity: the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get => own != null && own == sharedMesh ? own : (own = sharedMesh = sharedMesh == null ? new Mesh() : Instantiate(sharedMesh));
            set => own = sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public Material sharedMaterial;
        [NonSerialized] Material own;

        // Like Unity: the first read gives this renderer its own copy of the shared material.
        public Material material => own != null && own == sharedMaterial ? own : (own = sharedMaterial = new Material(sharedMaterial));
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    // Orthographic, unrotated: the screen centre maps to the camera position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string n) => name != null && (n == name || n == "Base Layer." + name);
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public float length { get; set; }
        public void AddEvent(AnimationEvent evt) => events.Add(evt);
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    // Plays its controller's first clip once, from the frame it is active and enabled: each event goes to
    // the GameObject by SendMessage when the clip's time passes the event's time. Disabling rewinds it.
    // Play sets the current state that GetCurrentAnimatorStateInfo reports.
    public class Animator : Behaviour
    {
        AnimatorStateInfo state;
        [NonSerialized] float played = -1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Play(string stateName) => state.name = stateName.Substring(stateName.LastIndexOf('.') + 1);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

        // Engine.Reset clears PreUpdate, then runs OnReset, which puts the hook back.
        static Animator()
        {
            Engine.PreUpdate += Advance;
            Engine.OnReset += () => Engine.PreUpdate += Advance;
        }

        static void Advance()
        {
            foreach (var a in Engine.SceneObjects().SelectMany(o => o.GetComponents<Animator>()))
            {
                AnimationClip clip = a.runtimeAnimatorController?.animationClips.FirstOrDefault();
                if (!a.isActiveAndEnabled || clip == null) { a.played = -1; continue; }
                float from = Math.Max(a.played, 0);
                a.played = from + Time.deltaTime;
                foreach (var e in clip.events.ToArray())
                    if (e.time >= from && e.time < a.played) a.SendMessage(e.functionName);
            }
        }
    }

    public class Collider2D : Behaviour { }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        // Even-odd test of the point against the polygon placed at the transform's position.
        public bool OverlapPoint(Vector2 point)
        {
            Vector2 p = point - (Vector2)transform.position;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
                    inside = !inside;
            }
            return inside;
        }
    }

    // Draws nothing; every call is recorded in Drawn.
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<(string shape, Vector3 center, Vector3 size, Color color)> Drawn = new List<(string, Vector3, Vector3, Color)>();
        public static void DrawCube(Vector3 center, Vector3 size) => Drawn.Add(("Cube", center, size, color));
    }
}
