// Stand-in for UnityEngine's physics (Physics, Rigidbody, Collider, SphereCollider, Bounds): an empty physics world,
// so rays and overlaps find nothing and forces move nothing.
namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => false;

        public static Collider[] OverlapSphere(Vector3 position, float radius) => new Collider[0];
    }

    public class Rigidbody : Component
    {
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
        }
    }

    public class Collider : Component
    {
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size / 2f;
    }
}
