// Stands in for UnityEngine.Camera: an orthographic camera mapping the 1280x720 screen to the world; nothing is rendered.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public Color backgroundColor { get; set; }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                    if (c.enabledField && c.gameObject.IsLive && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Camera rotation and the orthographic flag are ignored in both conversions, whereas Unity
        /// applies the rotation and uses perspective projection when orthographic is false.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float pixelsPerUnit = pixelHeight / (2 * orthographicSize);
            return new Vector3((position.x - cam.x) * pixelsPerUnit + pixelWidth / 2f, (position.y - cam.y) * pixelsPerUnit + pixelHeight / 2f, position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            return new Vector3(cam.x + (position.x - pixelWidth / 2f) * unitsPerPixel, cam.y + (position.y - pixelHeight / 2f) * unitsPerPixel, cam.z + position.z);
        }
    }
}
