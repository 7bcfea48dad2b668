using System.Collections;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// Fades the SpriteRenderers of a world object and of its children. With transitionOutAutoStart
    /// it fades out by itself once it has been fully shown for stayTime (unscaled) seconds.
    /// </summary>
    public class BaseTransition2D : BaseTransition
    {
        public bool transitionOutAutoStart;
        public float stayTime = 1f;

        SpriteRenderer[] parts;
        float[] shown;

        protected override void Capture()
        {
            parts = GetComponentsInChildren<SpriteRenderer>(true);
            shown = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                shown[i] = parts[i].color.a;
        }

        protected override void Apply(float level)
        {
            for (int i = 0; i < parts.Length; i++)
                BaseExtensions.SetAlpha(parts[i], shown[i] * level);
        }

        protected override void Shown()
        {
            if (transitionOutAutoStart)
            {
                StopCoroutine("AutoOut");
                StartCoroutine("AutoOut");
            }
        }

        IEnumerator AutoOut()
        {
            yield return new WaitForSecondsRealtime(stayTime);
            if (!onTransitionIn && !onTransitionOut)
                TransitionOut();
        }
    }
}
