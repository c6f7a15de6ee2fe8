// Stand-in for UnityEngine's 2D physics queries: box/circle colliders and point tests over the live colliders, by layer mask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public virtual Vector2 offset { get; set; }

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public abstract Bounds bounds { get; }

        public abstract bool OverlapPoint(Vector2 point);

        // the point in this collider's local space (z at the collider's plane); false when the scale is flat
        internal bool ToLocal(Vector2 point, out Vector2 local)
        {
            Vector3 s = transform.lossyScale;
            local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return s.x != 0 && s.y != 0;
        }

        internal Bounds WorldBox(Vector2 center, Vector2 half)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                var corner = new Vector3(center.x + (i % 2 == 0 ? -half.x : half.x), center.y + (i < 2 ? -half.y : half.y), 0);
                Vector3 w = transform.TransformPoint(corner);
                minX = Math.Min(minX, w.x); maxX = Math.Max(maxX, w.x);
                minY = Math.Min(minY, w.y); maxY = Math.Max(maxY, w.y);
            }
            return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, transform.position.z),
                              new Vector3(maxX - minX, maxY - minY, 0));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1, 1);
        Vector2 m_Offset;
        bool m_Fitted;

        // Unity fits a new box to the object's sprite; done here the first time the box is used.
        void Fit()
        {
            if (m_Fitted) return;
            m_Fitted = true;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null)
            {
                Bounds b = sr.sprite.bounds;
                m_Size = new Vector2(b.size.x, b.size.y);
                m_Offset = new Vector2(b.center.x, b.center.y);
            }
        }

        public Vector2 size
        {
            get { Fit(); return m_Size; }
            set { m_Fitted = true; m_Size = value; }
        }

        public override Vector2 offset
        {
            get { Fit(); return m_Offset; }
            set { m_Fitted = true; m_Offset = value; }
        }

        public override Bounds bounds { get { return WorldBox(offset, size / 2); } }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local;
            if (!ToLocal(point, out local)) return false;
            Vector2 o = offset, half = size / 2;
            return Math.Abs(local.x - o.x) <= half.x && Math.Abs(local.y - o.y) <= half.y;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        Vector3 WorldCenter { get { return transform.TransformPoint(offset); } }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(WorldCenter, new Vector3(2 * r, 2 * r, 0));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 c = WorldCenter;
            float dx = point.x - c.x, dy = point.y - c.y, r = WorldRadius;
            return dx * dx + dy * dy <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);   // all but "Ignore Raycast"

        /// <summary>Every enabled collider of an active object in the mask that holds the point, nearest to the camera (lowest z) first.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z)
                .ToArray();
        }

        /// <summary>Every enabled collider of an active object whose box comes within radius of the point, nearest to the camera first.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0)
                .Where(c =>
                {
                    Bounds b = c.bounds;
                    float dx = System.Math.Max(System.Math.Max(b.min.x - point.x, 0), point.x - b.max.x), dy = System.Math.Max(System.Math.Max(b.min.y - point.y, 0), point.y - b.max.y);
                    return dx * dx + dy * dy <= radius * radius;
                })
                .OrderBy(c => c.transform.position.z)
                .ToArray();
        }

        /// <summary>Only the zero-length ray the game casts (a ray along z through the origin): the colliders holding the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return OverlapPointAll(origin, layerMask).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }
    }
}
