/*
 * Shows the defeat panel and ends the run, or hides the panel, and routes its two buttons into a
 * new game or a restart. Show(true) acts only while LevelLogic reports a started game. It clears
 * that flag first, so the defeat side effects run once, and any later call transitions the panel
 * out.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Base;

namespace Game
{
	public class DefeatPanelLogic : BaseMonoBehaviour
	{
		public void Show(bool show)
		{
			if (show && LevelLogic.instance.gameStarted) {
				LevelLogic.instance.gameStarted = false;

				SaveData.ClearSavedGame();

				SettingsData data = SaveData.GetSettingsData();
				data.gamesLost++;
				SaveData.SaveSettingsData(data);

				// Damages every entry of an array copy of the active friendlies rather than the
				// live collection.
				GameElement[] friendlies = UnitLogic.instance.activeFriendlies.ToArray();
				foreach (GameElement friendly in friendlies) {
					friendly.TakeDamage(100);
				}

				AnalyticsManager.LostGame();

				LevelLogic.instance.Pause(true, false);
				TransitionIn();
				UILogic.instance.PlaySound("lose");
				UILogic.instance.CenterCamera(false);
				UILogic.instance.cameraLogic.ZoomCamera(UILogic.instance.cameraLogic.zoomMax, UILogic.instance.config.interactiveSpeedZoom);
			} else {
				TransitionOut();
			}
		}

		public void ContinueButton()
		{
			InputManager.instance.uiClicked = true;
			UILogic.instance.PlaySound("click");
			Show(false);
			LevelLogic.instance.skipFirstMenu = true;
			LevelLogic.instance.firstGame = true;
			LevelLogic.instance.SetNextGameMode();
			LevelLogic.instance.WaitInit(false);
		}

		public void RetryButton()
		{
			Show(false);
			LevelLogic.instance.WaitRestart();
		}
	}
}
