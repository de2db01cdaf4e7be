// Stand-in for UnityEngine.Camera and DepthTextureMode (Unity engine): a perspective or orthographic projection
// between world space and screen pixels (origin bottom-left) from the transform; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;

        // The enabled camera on an active object tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineLoop.AllObjects())
                {
                    if (!go.activeInHierarchy)
                        continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled)
                        continue;
                    if (go.CompareTag("MainCamera"))
                        return cam;
                    if (first == null)
                        first = cam;
                }
                return first;
            }
        }

        float PixelWidth { get { return targetTexture != null ? targetTexture.m_Width : Screen.width; } }
        float PixelHeight { get { return targetTexture != null ? targetTexture.m_Height : Screen.height; } }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        void HalfExtents(out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            halfW = halfH * PixelWidth / PixelHeight;
        }

        // z is the distance in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            HalfExtents(out float halfW, out float halfH);
            float depth = orthographic ? 1f : (Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z);
            float nx = local.x / (halfW * depth), ny = local.y / (halfH * depth);
            return new Vector3((nx + 1f) * 0.5f * PixelWidth, (ny + 1f) * 0.5f * PixelHeight, local.z);
        }

        // The ray starts on the near plane, as in Unity.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            HalfExtents(out float halfW, out float halfH);
            float nx = pos.x / PixelWidth * 2f - 1f, ny = pos.y / PixelHeight * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * new Vector3(nx * halfW, ny * halfH, nearClipPlane), rot * Vector3.forward);
            Vector3 onNear = new Vector3(nx * halfW, ny * halfH, 1f) * nearClipPlane;
            return new Ray(transform.position + rot * onNear, rot * onNear);
        }

        public void Render()
        {
        }
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }
}
