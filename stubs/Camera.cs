// Stand-in for Unity's Camera (no rendering: its projection settings, Camera.main and rays through
// screen points) and GeometryUtility's frustum tests.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // Width over height of the camera's part of the screen.
        internal float aspect => Screen.width * rect.width / (Screen.height * rect.height);
        internal float tanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x - Screen.width * rect.x) / (Screen.width * rect.width) * 2 - 1;
            float y = (position.y - Screen.height * rect.y) / (Screen.height * rect.height) * 2 - 1;
            return new Ray(transform.position, transform.rotation * new Vector3(x * tanHalfFov * aspect, y * tanHalfFov, 1));
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, u = t.up, r = t.right;
            float h = camera.tanHalfFov, w = h * camera.aspect;
            return new[]
            {
                new Plane(r + f * w, p), new Plane(-r + f * w, p), new Plane(u + f * h, p), new Plane(-u + f * h, p),
                new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                if (plane.GetDistanceToPoint(bounds.center) + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z < 0) return false;
            }
            return true;
        }
    }
}
