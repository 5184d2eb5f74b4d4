// Stand-in for the Unity engine's Camera: keeps its settings; screen/world conversion and projection follow Unity's camera model.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? m_Aspect;
        private Matrix4x4? m_Projection;

        public Camera() { }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        // Normalised viewport rectangle.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The viewport in pixels of the target texture, or of the screen.
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
            set
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue) return m_Aspect.Value;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        // OpenGL-style projection as Unity builds it, unless one was assigned.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                float n = nearClipPlane, f = farClipPlane;
                var m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    float cot = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                    m.m00 = cot / aspect;
                    m.m11 = cot;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
            set { m_Projection = value; }
        }

        // First enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                // Unlike Unity, which gives null when no enabled camera is tagged "MainCamera",
                // this falls back to the first enabled camera found.
                Camera[] all = allCameras;
                foreach (Camera c in all) if (c.tag == "MainCamera") return c;
                return all.Length > 0 ? all[0] : null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var result = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = o as Camera;
                    if (c != null && c.isActiveAndEnabled) result.Add(c);
                }
                return result.ToArray();
            }
        }

        // Settings, plus the transform's position and rotation, as Unity's CopyFrom.
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; depth = other.depth;
            cullingMask = other.cullingMask; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            targetTexture = other.targetTexture; rect = other.rect; m_Aspect = other.m_Aspect; m_Projection = other.m_Projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// This draws nothing and leaves targetTexture unchanged, whereas Unity renders the
        /// camera's view into its target.
        /// </summary>
        public void Render() { }

        // Screen pixels (z = distance in front of the camera) to world space; the camera looks along its local +Z.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float nx = (position.x - r.x) / r.width * 2f - 1f, ny = (position.y - r.y) / r.height * 2f - 1f;
            float halfH = orthographic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            var local = new Vector3(nx * halfH * aspect, ny * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Rect r = pixelRect;
            float halfH = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            if (halfH == 0f) halfH = 1e-6f;
            float nx = local.x / (halfH * aspect), ny = local.y / halfH;
            return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, local.z);
        }
    }
}
