// Stand-in for UnityEngine.Camera: screen/world conversion as plain maths (camera rotation ignored).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in Scene.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.m_GameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        // World units per pixel at a distance in front of the camera.
        float UnitsPerPixel(float distance)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : Math.Abs(distance) * (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return halfHeight / (Screen.height * 0.5f);
        }

        // z of the result is the distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float distance = position.z - cam.z;
            float upp = UnitsPerPixel(distance);
            return new Vector3((position.x - cam.x) / upp + Screen.width * 0.5f, (position.y - cam.y) / upp + Screen.height * 0.5f, distance);
        }

        // z of the input is the distance from the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float upp = UnitsPerPixel(position.z);
            return new Vector3(cam.x + (position.x - Screen.width * 0.5f) * upp, cam.y + (position.y - Screen.height * 0.5f) * upp, cam.z + position.z);
        }
    }
}
