using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Base
{
    /// <summary>
    /// Pause state and scene loading.
    /// </summary>
    public class BaseStateManager<T> : BaseSingleton<T> where T : BaseMonoBehaviour
    {
        [HideInInspector]
        public bool paused;

        // Paused stops scaled time (timeScale 0); unpaused sets it back to 1.
        public void Pause(bool pause)
        {
            paused = pause;
            Time.timeScale = pause ? 0f : 1f;
        }

        // Waits delay, then fadeTime if fadeOut (unscaled; nothing is drawn for the fades), then loads
        // the scene and calls onLoaded. fadeIn has nothing to draw either.
        public void LoadScene(string scene, bool fadeOut, Action onLoaded, float delay, float fadeTime, bool fadeIn)
        {
            StartCoroutine(WaitAndLoad(scene, onLoaded, delay + (fadeOut ? fadeTime : 0f)));
        }

        IEnumerator WaitAndLoad(string scene, Action onLoaded, float wait)
        {
            yield return new WaitForSecondsRealtime(wait);
            SceneManager.LoadScene(scene);
            if (onLoaded != null)
                onLoaded();
        }
    }
}
