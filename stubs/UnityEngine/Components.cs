// Stand-ins for the Unity engine's rendering, audio, animation, gizmos and navmesh: plain components that keep
// their state and draw or play nothing; NavMesh.CalculatePath answers the shortest path round the static colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Blank placeholder art.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>Silent placeholder sound.</summary>
    public class AudioClip : Object
    {
        public float length { get { return 0.5f; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;

        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name)
        {
            int v;
            return integers.TryGetValue(name, out v) ? v : 0;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = null != clip; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    /// <summary>
    /// Navmesh stand-in: the floor is walkable but for the static colliders (walls, rocks, towers) and a
    /// character's radius round them. A path is the straight line when that is clear, else the shortest
    /// way from corner to corner of those obstacles.
    /// </summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Room kept between a path and an obstacle: the widest character's radius.</summary>
        private const float Clearance = 0.5f;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            List<Vector2[]> boxes = new List<Vector2[]>();
            foreach (Collider c in Physics.ActiveColliders())
            {
                if (c.isTrigger || null != c.attachedRigidbody) continue;
                Vector2 center, half;
                float r;
                c.Shape(out center, out r, out half);
                if (r > 0f) half = new Vector2(r, r);
                boxes.Add(new Vector2[] { center, half });
            }
            List<Vector2> nodes = new List<Vector2> { new Vector2(sourcePosition.x, sourcePosition.z), new Vector2(targetPosition.x, targetPosition.z) };
            foreach (Vector2[] b in boxes)
            {
                if (Inside(nodes[1], b, 0f)) return false;
                for (int corner = 0; corner < 4; corner++)
                {
                    float room = Clearance + 0.1f;
                    Vector2 at = b[0] + new Vector2((b[1].x + room) * (corner < 2 ? -1f : 1f), (b[1].y + room) * (corner % 2 == 0 ? -1f : 1f));
                    if (!boxes.Exists(o => Inside(at, o, Clearance))) nodes.Add(at);
                }
            }
            // Shortest legs first from the start, until the end is reached.
            float[] dist = new float[nodes.Count];
            int[] prev = new int[nodes.Count];
            bool[] done = new bool[nodes.Count];
            for (int i = 1; i < dist.Length; i++) dist[i] = float.MaxValue;
            for (int i = 0; i >= 0 && i != 1; )
            {
                done[i] = true;
                for (int j = 1; j < nodes.Count; j++)
                {
                    float d = dist[i] + (nodes[j] - nodes[i]).magnitude;
                    if (!done[j] && d < dist[j] && Clear(nodes[i], nodes[j], boxes)) { dist[j] = d; prev[j] = i; }
                }
                i = -1;
                for (int j = 1; j < nodes.Count; j++)
                {
                    if (!done[j] && dist[j] < float.MaxValue && (i < 0 || dist[j] < dist[i])) i = j;
                }
            }
            if (dist[1] == float.MaxValue) return false;
            List<Vector3> corners = new List<Vector3> { targetPosition };
            for (int j = prev[1]; j != 0; j = prev[j]) corners.Insert(0, new Vector3(nodes[j].x, sourcePosition.y, nodes[j].y));
            corners.Insert(0, sourcePosition);
            path.corners = corners.ToArray();
            return true;
        }

        private static bool Inside(Vector2 p, Vector2[] box, float margin)
        {
            return Math.Abs(p.x - box[0].x) < box[1].x + margin && Math.Abs(p.y - box[0].y) < box[1].y + margin;
        }

        /// <summary>
        /// A leg is clear when it keeps the room round every obstacle; where its start or end already
        /// stands in that room (a character touching a wall), only the obstacle itself counts.
        /// </summary>
        private static bool Clear(Vector2 a, Vector2 b, List<Vector2[]> boxes)
        {
            foreach (Vector2[] box in boxes)
            {
                float margin = Inside(a, box, Clearance) || Inside(b, box, Clearance) ? 0f : Clearance;
                if (Inside(a, box, margin)) continue;
                float t;
                Vector2 n;
                if (Physics.SegmentBox(a, b, box[0], box[1] + new Vector2(margin, margin), out t, out n)) return false;
            }
            return true;
        }
    }
}
