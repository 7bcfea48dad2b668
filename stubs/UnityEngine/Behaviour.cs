// Stands in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (!gameObjectField.IsLive || destroyed) return;
                if (value) Engine.WakeComponent(this);
                else Engine.DisableComponent(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledField && gameObjectField.activeInHierarchy; } }
    }
}
