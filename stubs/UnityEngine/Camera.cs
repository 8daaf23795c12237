// Stand-in for Unity's Camera: a perspective projection from the transform and fieldOfView; Camera.main by tag.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in World.HierarchyOrder())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        foreach (Camera c in go.GetComponents<Camera>())
                        {
                            if (c.enabled)
                            {
                                return c;
                            }
                        }
                    }
                }
                return null;
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        float Aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = local.z;
            float d = Math.Abs(z) < 1e-6f ? 1e-6f : z;
            float vx = local.x / (d * TanHalf * Aspect);
            float vy = local.y / (d * TanHalf);
            return new Vector3(0.5f + 0.5f * vx, 0.5f + 0.5f * vy, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        /// <summary>
        /// The ray starts at the camera's position, not on the near clip plane as in Unity, and
        /// cullingMask is never read.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = position.x / Screen.width * 2f - 1f;
            float vy = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(vx * TanHalf * Aspect, vy * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
