using UnityEngine;

namespace Base
{
    /// <summary>
    /// The project's MonoBehaviour: shortcuts to the transitions, position, scale and alpha of its
    /// GameObject (the same as the BaseExtensions methods).
    /// </summary>
    public class BaseMonoBehaviour : MonoBehaviour
    {
        public void TransitionIn() { gameObject.TransitionIn(); }

        public void TransitionOut() { gameObject.TransitionOut(); }

        public Vector3 GetPos() { return transform.position; }

        public Vector2 GetPosXY() { return transform.position; }

        // Moves x and y, keeping z (the drawing depth).
        public void SetCenter2D(Vector3 pos) { transform.position = new Vector3(pos.x, pos.y, transform.position.z); }

        public void SetPos(float x, float y, float z, bool local) { gameObject.SetPos(new Vector3(x, y, z), local); }

        public void SetScaleXY(float x, float y, bool local) { gameObject.SetScale(new Vector3(x, y, transform.localScale.z), local); }

        public void SetColor2DAlpha(float alpha) { gameObject.SetColor2DAlpha(alpha); }
    }
}
