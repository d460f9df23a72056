// Stand-in for Unity physics: box colliders, trigger enter/exit each fixed step, ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // Set by the data (every box is a trigger); overlaps are checked for all boxes.
        public bool isTrigger { get; set; }

        /// <summary>
        /// A plain collider reports no bounds, so in this stub only BoxCollider overlaps or is hit
        /// by rays; Unity's other collider shapes take part too.
        /// </summary>
        internal virtual bool GetBounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        // World AABB: rotation is applied to the centre and the box's extents (as an enclosing box).
        internal override bool GetBounds(out Vector3 min, out Vector3 max)
        {
            // Because the enclosing box is used, a rotated box overlaps and catches rays over a
            // larger volume than in Unity, which tests the oriented box itself.
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 c = t.TransformPoint(center);
            Vector3 half = Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(half.x, 0, 0);
            Vector3 ay = r * new Vector3(0, half.y, 0);
            Vector3 az = r * new Vector3(0, 0, half.z);
            Vector3 e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        private static bool Live(Collider c) =>
            !c._destroyed && c.gameObject._inScene && c.gameObject.activeInHierarchy;

        // One fixed step: OnTriggerEnter / OnTriggerExit for pairs that start / stop overlapping.
        internal static void Step()
        {
            // Any two live boxes can pair here, with no Rigidbody needed, whereas Unity sends
            // trigger messages only when at least one of the two has a Rigidbody.
            List<(Collider c, Vector3 min, Vector3 max)> boxes = new List<(Collider, Vector3, Vector3)>();
            foreach (Collider c in World.Colliders)
            {
                if (Live(c) && c.GetBounds(out Vector3 min, out Vector3 max))
                {
                    boxes.Add((c, min, max));
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var a = boxes[i];
                    var b = boxes[j];
                    if (a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y
                        && a.min.z <= b.max.z && a.max.z >= b.min.z && !Related(a.c.transform, b.c.transform))
                    {
                        now.Add((a.c, b.c));
                    }
                }
            }
            foreach ((Collider a, Collider b) in new List<(Collider, Collider)>(_touching))
            {
                if (!now.Contains((a, b)) && !now.Contains((b, a)))
                {
                    _touching.Remove((a, b));
                    if (Live(a) && Live(b))
                    {
                        Send(a, b, false);
                        Send(b, a, false);
                    }
                }
            }
            foreach ((Collider a, Collider b) in now)
            {
                if (!_touching.Contains((a, b)) && !_touching.Contains((b, a)))
                {
                    _touching.Add((a, b));
                    if (Live(a) && Live(b))
                    {
                        Send(a, b, true);
                    }
                    if (Live(a) && Live(b))
                    {
                        Send(b, a, true);
                    }
                }
            }
        }

        // A collider and one in its own parent chain never touch (one rigid body in Unity).
        private static bool Related(Transform a, Transform b)
        {
            for (Transform t = a; !(t is null); t = t._parent)
            {
                if (ReferenceEquals(t, b))
                {
                    return true;
                }
            }
            for (Transform t = b; !(t is null); t = t._parent)
            {
                if (ReferenceEquals(t, a))
                {
                    return true;
                }
            }
            return false;
        }

        // Trigger messages also reach disabled behaviours, as in Unity.
        private static void Send(Collider self, Collider other, bool enter)
        {
            foreach (Component c in self.gameObject._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed && mb._msgs != null)
                {
                    World.Call(mb, enter ? mb._msgs.OnTriggerEnter : mb._msgs.OnTriggerExit, other);
                }
            }
        }

        // Nearest box the ray enters; boxes holding the origin are not hit (as in Unity).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in World.Colliders)
            {
                if (!Live(c) || !c.GetBounds(out Vector3 min, out Vector3 max))
                {
                    continue;
                }
                if (RayBox(origin, d, min, max, out float t) && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z };
            float[] ds = { d.x, d.y, d.z };
            float[] mins = { min.x, min.y, min.z };
            float[] maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                    {
                        enter = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i];
                float t2 = (maxs[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            enter = tMin;
            return tMin <= tMax && tMin >= 0;
        }
    }
}
