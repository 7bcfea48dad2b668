using UnityEngine;

namespace Base
{
    /// <summary>
    /// A fade in unscaled time, run by GameObject.TransitionIn/TransitionOut. The alphas the object
    /// shows when fully in are read when a transition starts from rest and written back when it
    /// ends, so a faded-out object keeps them for its next showing.
    /// </summary>
    public abstract class BaseTransition : BaseMonoBehaviour
    {
        public float duration = 0.25f;

        [HideInInspector]
        public bool onTransitionIn;
        [HideInInspector]
        public bool onTransitionOut;

        float level;  // 0 hidden .. 1 fully shown

        // Remembers the alphas of the fully shown object.
        protected abstract void Capture();

        // Writes the remembered alphas times level.
        protected abstract void Apply(float level);

        // Called when a fade-in ends.
        protected virtual void Shown() { }

        public void In()
        {
            if (!onTransitionIn && !onTransitionOut)
            {
                Capture();
                level = gameObject.activeSelf ? 1f : 0f;
            }
            onTransitionOut = false;
            gameObject.SetActive(true);
            if (!gameObject.activeInHierarchy)
            {
                // A hidden parent: no Update runs here, so end at once.
                onTransitionIn = false;
                Apply(1f);
                return;
            }
            onTransitionIn = true;
            Apply(level);
        }

        public void Out()
        {
            if (!onTransitionIn && !onTransitionOut)
            {
                Capture();
                level = 1f;
            }
            onTransitionIn = false;
            onTransitionOut = true;
            if (!gameObject.activeInHierarchy)
                EndOut();
        }

        void Update()
        {
            float step = Time.unscaledDeltaTime / duration;
            if (onTransitionIn)
            {
                level = Mathf.Min(1f, level + step);
                Apply(level);
                if (level >= 1f)
                {
                    onTransitionIn = false;
                    Shown();
                }
            }
            else if (onTransitionOut)
            {
                level = Mathf.Max(0f, level - step);
                if (level <= 0f)
                    EndOut();
                else
                    Apply(level);
            }
        }

        void EndOut()
        {
            onTransitionOut = false;
            Apply(1f);
            gameObject.SetActive(false);
        }

        // Deactivated in the middle of a fade: the fade is dropped and the alphas restored.
        void OnDisable()
        {
            if (onTransitionIn || onTransitionOut)
            {
                onTransitionIn = false;
                onTransitionOut = false;
                Apply(1f);
            }
        }
    }
}
