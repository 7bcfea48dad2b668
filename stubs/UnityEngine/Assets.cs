// Stand-in for the UnityEngine asset types Sprite, AudioClip and RuntimeAnimatorController: blank placeholders with a name.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object { }
}
