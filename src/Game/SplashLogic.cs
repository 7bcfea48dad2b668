/*
 * Startup scene script that caps the frame rate at 30 and then asks StateManager to load the Level
 * scene.
 */
using UnityEngine;

namespace Game{
	public class SplashLogic : MonoBehaviour{
		void Start () {
			Application.targetFrameRate = 30;
			StateManager.instance.LoadScene("Level", true, null, 2.0f, 2.5f, true);
		}
	}
}
