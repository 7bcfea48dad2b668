using UnityEngine;

namespace Base
{
    /// <summary>
    /// A world-space bar on the bar's root: the fill sprite's x scale follows percent (0..1) of its
    /// full x scale.
    /// </summary>
    public class BaseFillBar2D : BaseMonoBehaviour
    {
        public SpriteRenderer bar;  // the fill; when unset, the first SpriteRenderer in the bar

        float fullScaleX = -1f;
        float current = 1f;

        public float percent
        {
            get { return current; }
            set
            {
                current = value;
                Transform fill = Bar().transform;
                if (fullScaleX < 0f)
                    fullScaleX = fill.localScale.x;
                fill.localScale = new Vector3(fullScaleX * value, fill.localScale.y, fill.localScale.z);
            }
        }

        public void SetBarColor(Color color)
        {
            Bar().color = color;
        }

        // Puts the bar under the given object, keeping its local offsets.
        public void SetParent(GameObject parent)
        {
            transform.SetParent(parent.transform, false);
        }

        SpriteRenderer Bar()
        {
            if (bar == null)
                bar = GetComponentInChildren<SpriteRenderer>(true);
            return bar;
        }
    }
}
