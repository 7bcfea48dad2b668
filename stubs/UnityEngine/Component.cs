// Stands in for UnityEngine.Component: a part of a GameObject, with shortcuts to its GameObject's members.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awoken, started, enabledState;   // Awake sent, Start sent, OnEnable sent (and no OnDisable since)
        internal Engine.Messages messages;

        public GameObject gameObject { get { return gameObjectField; } }

        public Transform transform { get { return gameObjectField.transform; } }

        public override string name { get { return gameObjectField.name; } set { gameObjectField.name = value; } }

        /// <summary>
        /// Any string is stored here, with no check; Unity throws a UnityException when the tag is
        /// not defined.
        /// </summary>
        public string tag { get { return gameObjectField.tag; } set { gameObjectField.tag = value; } }

        public T GetComponent<T>() { return gameObjectField.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObjectField.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObjectField.GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectField.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectField.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObjectField.GetComponentInParent<T>(); }
    }
}
