// Stand-in for the Unity engine's 2D physics (not the real engine): point raycasts against polygon
// colliders on the masked layers, and Rigidbody2D stepped by forces and velocity.
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour { }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points;

        public Vector2[] points { get => m_Points; set => m_Points = value; }

        // Even-odd test of the point against the polygon placed at the transform.
        internal bool Contains(Vector2 point)
        {
            var p = point - (Vector2)transform.position;
            bool inside = false;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i], b = m_Points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        // A ray with no direction hits the collider under the point; the newest one wins where they overlap.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            new RaycastHit2D
            {
                collider = Object.FindObjectsOfType<PolygonCollider2D>()
                    .LastOrDefault(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(origin))
            };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        Vector2 force;

        public void AddForce(Vector2 force) => this.force += force;

        internal void Simulate(float deltaTime)
        {
            velocity += force * deltaTime;
            force = Vector2.zero;
            transform.position += (Vector3)(velocity * deltaTime);
        }
    }
}
