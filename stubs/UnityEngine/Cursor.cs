// Stands in for UnityEngine.Cursor and CursorLockMode: the lock state is only stored.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }
}
