// Stands in for UnityEngine.Transform: position, scale and angles in a parent/child hierarchy (positions ignore rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Vector3 localScaleField = new Vector3(1, 1, 1);
        Vector3 localEulerAnglesField;

        internal Transform() { }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }

        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 localEulerAngles { get { return localEulerAnglesField; } set { localEulerAnglesField = value; } }

        public Vector3 eulerAngles
        {
            get { return (object)parentField == null ? localEulerAnglesField : parentField.eulerAngles + localEulerAnglesField; }
            set { localEulerAnglesField = (object)parentField == null ? value : value - parentField.eulerAngles; }
        }

        public Vector3 lossyScale
        {
            get { return (object)parentField == null ? localScaleField : Mul(parentField.lossyScale, localScaleField); }
        }

        public Vector3 position
        {
            get { return (object)parentField == null ? localPositionField : parentField.position + Mul(parentField.lossyScale, localPositionField); }
            set { localPositionField = (object)parentField == null ? value : Div(value - parentField.position, parentField.lossyScale); }
        }

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }

        internal Transform root { get { return (object)parentField == null ? this : parentField.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool wasLive = gameObject.IsLive;
            Vector3 world = position, scale = lossyScale, angles = eulerAngles;
            if ((object)parentField != null) parentField.children.Remove(this);
            parentField = null;
            if ((object)parent != null) AttachTo(parent);
            if (worldPositionStays)
            {
                position = world;
                localScaleField = (object)parentField == null ? scale : Div(scale, parentField.lossyScale);
                eulerAngles = angles;
            }
            if (!wasLive && gameObject.IsLive) Engine.WakeTree(gameObject);
            else if (wasLive && !gameObject.IsLive) Engine.SleepTree(gameObject);
        }

        internal void AttachTo(Transform parent)
        {
            parentField = parent;
            parent.children.Add(this);
        }

        internal virtual void CopyLocal(Transform from)
        {
            localPositionField = from.localPositionField;
            localScaleField = from.localScaleField;
            localEulerAnglesField = from.localEulerAnglesField;
        }

        // Takes the place of another Transform of the same GameObject.
        internal void ReplaceInHierarchy(Transform old)
        {
            if ((object)old.parentField != null)
            {
                parentField = old.parentField;
                parentField.children[parentField.children.IndexOf(old)] = this;
            }
            foreach (Transform child in old.children)
            {
                child.parentField = this;
                children.Add(child);
            }
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
    }

    // Stands in for UnityEngine.RectTransform: a Transform with a size and pivot for UI (anchoredPosition is the local x, y).
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (from is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
