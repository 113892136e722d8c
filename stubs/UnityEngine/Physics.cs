// Stand-in for Unity's physics queries (UnityEngine): Physics.Raycast against BoxColliders (ray and oriented box maths), RaycastHit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // Distance along the ray to the box (in its transform's space, scale included), or -1.
        internal float Intersect(Ray ray)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return -1;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) return -1;
            }
            return near >= 0 ? near : -1;   // a ray starting inside the box does not hit it
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);

        // The nearest enabled BoxCollider on an active object (layer "Ignore Raycast" excluded).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance;
            bool hit = false;
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.activeInHierarchy || go.layer == IgnoreRaycastLayer) continue;
                foreach (Component c in go.components)
                {
                    // Only BoxColliders are tested here; Unity's Raycast also hits spheres,
                    // capsules, meshes and other collider types.
                    if (!(c is BoxCollider box) || !box.enabled) continue;
                    float d = box.Intersect(ray);
                    if (d < 0 || d > best) continue;
                    best = d;
                    hit = true;
                    hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(d), distance = d };
                }
            }
            return hit;
        }
    }
}
