/*
 * Capture and Apply share group, parts and shown, so Apply follows whichever branch the last
 * Capture took.
 */
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Fades a UI object: its CanvasGroup if it has one, else the Graphics of it and its children.
    /// </summary>
    public class BaseTransitionUI : BaseTransition
    {
        CanvasGroup group;
        Component[] parts;
        float[] shown;

        protected override void Capture()
        {
            group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                // A CanvasGroup needs only one remembered alpha, so Apply reads shown[0].
                shown = new float[] { group.alpha };
                return;
            }
            // Passing true also takes inactive children, so ones shown later fade too.
            parts = GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
            shown = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                shown[i] = BaseExtensions.GetAlpha(parts[i]);
        }

        protected override void Apply(float level)
        {
            if (group != null)
            {
                // For example, a remembered 0.8 at level 0.5 writes 0.4.
                group.alpha = shown[0] * level;
                return;
            }
            for (int i = 0; i < parts.Length; i++)
                BaseExtensions.SetAlpha(parts[i], shown[i] * level);
        }
    }
}
