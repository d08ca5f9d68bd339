// Stand-in for UnityEngine's physics (Physics, Rigidbody, Collider, SphereCollider, Bounds): rays and overlaps test the
// colliders of the live scene (a SphereCollider as its sphere, any other Collider as its bounds box); an explosion adds
// velocity to a Rigidbody and the player loop moves each Rigidbody by its velocity. No gravity, no collision response.
namespace UnityEngine
{
    public static class Physics
    {
        // Steps along the ray by its distance to the nearest collider until it touches one; as in Unity, a collider the
        // ray starts inside is not hit
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Collider[] outside = Object.FindObjectsOfType<Collider>().Where(c => c.Distance(origin) > 0f).ToArray();
            for (float travelled = 0f; outside.Length > 0 && travelled <= maxDistance;)
            {
                float step = outside.Min(c => c.Distance(origin + direction.normalized * travelled));
                if (step < 1e-4f)
                {
                    return true;
                }
                travelled += step;
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Distance(position) <= radius).ToArray();
    }

    public class Rigidbody : Component
    {
        internal Vector3 velocity;

        // A push away from the explosion, falling off to nothing at its radius (upwardsModifier is not modelled)
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
        {
            Vector3 away = transform.position - explosionPosition;
            velocity += away.normalized * explosionForce * Mathf.Max(1f - away.magnitude / explosionRadius, 0f);
        }
    }

    public class Collider : Component
    {
        public Bounds bounds => new Bounds(transform.position, transform.localScale);

        // How far a point is from the collider (0 inside it): here from its bounds box
        internal virtual float Distance(Vector3 point)
        {
            Vector3 d = point - bounds.center;
            Vector3 e = bounds.extents;
            return new Vector3(Mathf.Max(Mathf.Abs(d.x) - e.x, 0f), Mathf.Max(Mathf.Abs(d.y) - e.y, 0f), Mathf.Max(Mathf.Abs(d.z) - e.z, 0f)).magnitude;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        // From its sphere, scaled with its transform
        internal override float Distance(Vector3 point)
        {
            Vector3 s = transform.localScale;
            return Mathf.Max(Vector3.Distance(point, transform.position) - radius * Mathf.Max(s.x, s.y, s.z), 0f);
        }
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
