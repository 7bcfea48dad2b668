// Stands in for UnityEngine's 2D physics queries: Physics2D.Raycast as a point query, Collider2D, BoxCollider2D, RaycastHit2D.
using System;

namespace UnityEngine
{
    public static class Physics2D
    {
        // The topmost (smallest world z, then the newest) enabled collider on an active scene object containing the origin; only the point is tested.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Collider2D best = null;
            foreach (Collider2D c in Engine.colliders)
            {
                if (!c.enabledField || !c.gameObject.IsLive || !c.OverlapPoint(origin)) continue;
                if ((object)best == null || c.transform.position.z <= best.transform.position.z) best = c;
            }
            return new RaycastHit2D { collider = best, point = origin };
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform { get { return (object)collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return (object)hit.collider != null; }
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale, center = transform.position;
            float cx = center.x + offset.x * scale.x, cy = center.y + offset.y * scale.y;
            float hw = Math.Abs(size.x * scale.x) / 2, hh = Math.Abs(size.y * scale.y) / 2;
            return point.x >= cx - hw && point.x <= cx + hw && point.y >= cy - hh && point.y <= cy + hh;
        }
    }
}
