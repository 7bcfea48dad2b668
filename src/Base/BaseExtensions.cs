using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Base
{
    /// <summary>
    /// GameObject helpers: transitions, alpha of its SpriteRenderers and UI Graphics, children,
    /// position and scale.
    /// </summary>
    public static class BaseExtensions
    {
        // Shows the object; with a BaseTransitionUI or BaseTransition2D it fades in.
        public static void TransitionIn(this GameObject go)
        {
            BaseTransition transition = go.GetComponent<BaseTransition>();
            if (transition != null)
                transition.In();
            else
                go.SetActive(true);
        }

        // Hides an active object; with a transition component it fades out first. Ends inactive.
        public static void TransitionOut(this GameObject go)
        {
            if (!go.activeSelf)
                return;
            BaseTransition transition = go.GetComponent<BaseTransition>();
            if (transition != null)
                transition.Out();
            else
                go.SetActive(false);
        }

        // Sets the alpha of the object's SpriteRenderers and Graphics, and of its children's unless selfOnly.
        public static void SetColor2DAlpha(this GameObject go, float alpha, bool selfOnly = false)
        {
            foreach (Component part in ColorParts(go, selfOnly))
                SetAlpha(part, alpha);
        }

        public static void ChangeColor2DAlpha(this GameObject go, float alpha)
        {
            go.SetColor2DAlpha(alpha);
        }

        // The alpha of the object's own SpriteRenderer or Graphic, else of its first child's.
        public static float GetColorAlpha(this GameObject go)
        {
            Component[] parts = ColorParts(go, true);
            if (parts.Length == 0)
                parts = ColorParts(go, false);
            return GetAlpha(parts[0]);
        }

        public static void RemoveChilds(this GameObject go)
        {
            foreach (Transform child in go.transform)
                Object.Destroy(child.gameObject);
        }

        // local: relative to the parent; otherwise in world space.
        public static void SetPos(this GameObject go, Vector3 pos, bool local = false)
        {
            if (local)
                go.transform.localPosition = pos;
            else
                go.transform.position = pos;
        }

        // local: localScale; otherwise the world scale (localScale divided by the parent's world scale).
        public static void SetScale(this GameObject go, Vector3 scale, bool local)
        {
            Transform parent = go.transform.parent;
            if (!local && parent != null)
            {
                Vector3 p = parent.lossyScale;
                scale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
            }
            go.transform.localScale = scale;
        }

        public static void SetScale(this GameObject go, float x, float y, float z, bool local)
        {
            go.SetScale(new Vector3(x, y, z), local);
        }

        // The SpriteRenderers and Graphics of the object (and of its children, inactive ones too, unless selfOnly).
        internal static Component[] ColorParts(GameObject go, bool selfOnly)
        {
            List<Component> parts = new List<Component>();
            parts.AddRange(selfOnly ? go.GetComponents<SpriteRenderer>() : go.GetComponentsInChildren<SpriteRenderer>(true));
            parts.AddRange(selfOnly ? go.GetComponents<Graphic>() : go.GetComponentsInChildren<Graphic>(true));
            return parts.ToArray();
        }

        internal static float GetAlpha(Component part)
        {
            SpriteRenderer sprite = part as SpriteRenderer;
            return sprite != null ? sprite.color.a : ((Graphic)part).color.a;
        }

        internal static void SetAlpha(Component part, float alpha)
        {
            SpriteRenderer sprite = part as SpriteRenderer;
            if (sprite != null)
            {
                Color c = sprite.color;
                c.a = alpha;
                sprite.color = c;
            }
            else
            {
                Graphic graphic = (Graphic)part;
                Color c = graphic.color;
                c.a = alpha;
                graphic.color = c;
            }
        }
    }
}
