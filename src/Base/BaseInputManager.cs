using UnityEngine;

namespace Base
{
    /// <summary>
    /// Input state shared with the camera. A UI handler sets uiClicked when it takes a click, so the
    /// camera does not treat that click as a press on the world; it is cleared at the end of the frame.
    /// </summary>
    public class BaseInputManager<T> : BaseSingleton<T> where T : BaseMonoBehaviour
    {
        public bool uiClicked
        {
            get { return BaseCamera2D.uiClicked; }
            set { BaseCamera2D.uiClicked = value; }
        }

        protected virtual void Update() { }

        protected virtual void LateUpdate()
        {
            uiClicked = false;
        }
    }
}
