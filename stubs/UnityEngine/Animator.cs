// Stand-in for UnityEngine.Animator: keeps its controller and parameter values; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        bool initialized;
        Dictionary<string, int> integers = new Dictionary<string, int>();
        HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // True once the Animator's GameObject has been active.
        public bool isInitialized => initialized;

        void OnEnable() { initialized = true; }

        public void SetInteger(string name, int value) { integers[name] = value; }


        public void SetTrigger(string name) { triggers.Add(name); }

    }
}
