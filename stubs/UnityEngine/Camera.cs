// Stand-in for UnityEngine's Camera (orthographic screen/world mapping, no drawing), RectTransformUtility, Graphics, GL and QualitySettings.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The enabled camera whose object is tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>Half the view height in world units; 3.84 shows the 768 px screen at 100 px per unit.</summary>
        public float orthographicSize { get; set; } = 3.84f;
        public RenderTexture targetTexture { get; set; }

        float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(d.x * ppu + Screen.width / 2f, d.y * ppu + Screen.height / 2f, d.z);
        }

        /// <summary>The input's z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float ppu = PixelsPerUnit;
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) / ppu,
                               cam.y + (position.y - Screen.height / 2f) / ppu,
                               cam.z + position.z);
        }

        /// <summary>No renderer: the target keeps the pixels it has.</summary>
        public void Render() { }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            world.z = rect.position.z;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
    }

    public static class GL
    {
        /// <summary>Fills the active render texture with the colour (depth is not kept).</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
        {
            RenderTexture rt = RenderTexture.active;
            if (clearColor && rt != null) Array.Fill(rt.pixels, backgroundColor);
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }
}
