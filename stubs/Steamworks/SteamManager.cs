// Stands in for the SteamManager script that comes with Steamworks.NET: starts the Steam API, runs its callbacks each frame, and the overlay's Shift+Tab.
using UnityEngine;
using Steamworks;

/// <summary>
/// One lives across scenes; a copy instantiated later destroys itself.
/// </summary>
public class SteamManager : MonoBehaviour
{
    static SteamManager instance;
    bool initialized;
    bool overlayActive;

    public static bool Initialized
    {
        get { return instance != null && instance.initialized; }
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        initialized = SteamAPI.Init();
    }

    void Update()
    {
        if (instance != this || !initialized)
        {
            return;
        }
        if ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && Input.GetKeyDown(KeyCode.Tab))
        {
            overlayActive = !overlayActive;
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = (byte)(overlayActive ? 1 : 0) });
        }
        SteamAPI.RunCallbacks();
    }
}

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }
}
