// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup: plain holders, nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
