// Stand-in for UnityEngine.UI.Button: onClick listeners, interactable, and its Image.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        Image imageField;

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;

        // The Image on the same GameObject unless one was set.
        public Image image
        {
            get { return imageField != null ? imageField : GetComponent<Image>(); }
            set { imageField = value; }
        }
    }
}
